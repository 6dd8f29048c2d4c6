/*
 * Posts localized tutorial tips into the chat, one every messageIntervall seconds, stepping
 * through ten messages in order. After the tenth, index keeps growing while the default case posts
 * nothing. Without a Chat object the component removes its own game object.
 */
using System;
using UnityEngine;

[Serializable]
public class TutorialSpammer : MonoBehaviour
{
    public float messageIntervall = 25;
    /// <summary>
    /// Compared against Time.time; the first tip comes one interval after Start.
    /// </summary>
    private double nextMessageTime;
    private Chat chatScript;
    private int index = 0;

    public void Start()
    {
        nextMessageTime = Time.time + messageIntervall;
        chatScript = (Chat)FindObjectOfType(typeof(Chat));
        // Without a Chat object there is nowhere to post, so the spammer destroys its own object.
        if (!chatScript)
        {
            Debug.Log("TutorialSpammer couldnt find Chat Object; chatScript = chatScript.FindObjectOfType(Chat);");
            Destroy(gameObject);
        }
    }

    public void Update()
    {
        if (Time.time > nextMessageTime)
        {
            switch (index)
            {
                case 0:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG1"));
                    break;
                case 1:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG2"));
                    break;
                case 2:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG3"));
                    break;
                case 3:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG4"));
                    break;
                case 4:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG5"));
                    break;
                case 5:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG6"));
                    break;
                case 6:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG7"));
                    break;
                case 7:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG8"));
                    break;
                case 8:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG9"));
                    break;
                case 9:
                    chatScript.AddChatEntry(LNG.Get("CONSOLE_TUTMSG10"));
                    break;
                default:
                    break;
            }
            // Advances even past the last case, so each tip is shown only once.
            index++;
            nextMessageTime = Time.time + messageIntervall;
        }
    }
}
