/*
 * A networked character that takes damage, spawns blood and passes hit or death on to its own
 * components and to every other peer. GetHurt lowers health, runs CreateSplatterAndSavePos here
 * and by RPC on the others, then sends Die or GetHit locally and through the matching Broadcast
 * RPCs. OnSerializeNetworkView streams health, rotation, position and animation index from the
 * writing side. Copies created on a non-server peer mark themselves remote controlled, and their
 * Update slides position between the last two received positions.
 */
using UnityEngine;

[System.Serializable]
public class NPC : MonoBehaviour
{
    /// <summary>
    /// Starts at 100. On a receiving peer it is overwritten by every stream read.
    /// </summary>
    public int health;
    
    public GameObject bloodSplatter;
    
    public int curAni;
    
    private bool iAmRemoteControlled;
    
    //for interpolation:
    private float interpTime;
    /// <summary>
    /// Seconds between the last two received snapshots, used as the length of one interpolation.
    /// </summary>
    private float distDeltaTime;
    private float lastUpdateTime;
    private Vector3 lastPos;
    private Vector3 newPos;            
    
    public NPC()
    {
        health = 100;
        curAni = 0;
        iAmRemoteControlled = false;
        interpTime = 0.0f;
        distDeltaTime = 0.0f;
        lastUpdateTime = 0.0f;        
    }
    
    private Vector3 attackerPos;
    
    public Vector3 GetAttackerPos()
    {
        return attackerPos;
    }
    
    public void OnNetworkInstantiate(NetworkMessageInfo msg)
    {
        gameObject.layer = 9;
        
        if(!Network.isServer)
            iAmRemoteControlled = true;
    }
    
    [RPC]
    public void GetHurt( int dmg, Vector3 atkPos)
    {
        health -= dmg;
        
        // The splatter and the saved attacker position run here first and are then repeated on
        // every other peer, so GetAttackerPos matches everywhere.
        CreateSplatterAndSavePos(atkPos);
        networkView.RPC("CreateSplatterAndSavePos", RPCMode.Others, atkPos);
        
        // Below 1 means 0 or lower, so an exact kill such as 100 damage on 100 health sends Die,
        // not GetHit.
        if(health < 1)
        {
            BroadcastMessage("Die", dmg, SendMessageOptions.DontRequireReceiver);
            networkView.RPC("BroadcastDie", RPCMode.Others, dmg);
        } else{
            BroadcastMessage("GetHit", dmg, SendMessageOptions.DontRequireReceiver);
            networkView.RPC("BroadcastGetHit", RPCMode.Others, dmg);
        }
    }
    
    [RPC]
    public void CreateSplatterAndSavePos(Vector3 posToSave)
    {
        attackerPos = posToSave;
        Instantiate(bloodSplatter, transform.position + Vector3.up, Quaternion.identity);
    }
    
    [RPC]
    public void BroadcastDie( int dmg)
    {
        BroadcastMessage("Die", dmg, SendMessageOptions.DontRequireReceiver);
    }
    
    [RPC]
    public void BroadcastGetHit( int dmg)
    {
        BroadcastMessage("GetHit", dmg, SendMessageOptions.DontRequireReceiver);
    }
            
    public void Update()
    {
        if(iAmRemoteControlled)
        {
            // Equal snapshots mean nothing moved, so no lerp runs.
            if(lastPos != newPos)
            {
                // Example: snapshots 0.1 s apart; 0.05 s after the last one the fraction is 0.5,
                // which puts the object halfway. Lerp clamps the fraction at 1, so it rests at
                // newPos until the next snapshot arrives.
                transform.position = Vector3.Lerp(lastPos, newPos, interpTime / distDeltaTime);
                interpTime += Time.deltaTime;
            }
        }
    }
    
    public void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
    {
        Quaternion rotation = new Quaternion();        
        Vector3 position = new Vector3();
        int ani = 0;
        int healthValue = 0;
            
        // The read branch must read in the same order as this branch writes: health, rotation,
        // position, animation.
        if(stream.isWriting)
        {
            healthValue = health;
            stream.Serialize(ref healthValue);
            
            rotation = transform.rotation;
            stream.Serialize(ref rotation);            
            
            position = transform.position;
            stream.Serialize(ref position);
            
            ani = curAni;
            stream.Serialize(ref ani);
        } else{
            stream.Serialize(ref healthValue);
            health = healthValue;
            
            stream.Serialize(ref rotation);
            transform.rotation = rotation;

            stream.Serialize(ref position);
            // The old target moves into lastPos before the new one is stored, so the lerp always
            // runs from the previous sample to the latest one.
            lastPos = newPos;
            newPos = position;
            distDeltaTime = Time.time - lastUpdateTime;
            lastUpdateTime = Time.time;        
            
            // Restarting the clock makes every new snapshot begin its lerp at lastPos.
            interpTime = 0.0f;    
            
            stream.Serialize(ref ani);
            curAni = ani;
        }
    }
}
