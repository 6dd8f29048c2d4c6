/*
 * Moves a CharacterController every physics step. Input and jump set the velocity only while
 * grounded, so the direction holds in the air. Gravity lowers y by gravity times deltaTime on
 * every step. grounded comes from the CollidedBelow flag of the previous Move.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(CharacterController))]
[Serializable]
public class FPSWalker : MonoBehaviour
{
	public float speed = 6f;
	public float jumpSpeed = 8f;
	public float gravity = 20f;
	
	private Vector3 moveDirection = Vector3.zero;
	private bool grounded = false;
	
	public void FixedUpdate()
	{
		if (grounded)
		{	
			moveDirection = new Vector3(Input.GetAxis("Horizontal"), 0, Input.GetAxis("Vertical"));
			moveDirection = transform.TransformDirection(moveDirection);
			moveDirection *= speed;
			
			if (Input.GetButton("Jump"))
				moveDirection.y = jumpSpeed;
		}
		
		moveDirection.y -= gravity * Time.deltaTime;
		
		CharacterController controller = (CharacterController)GetComponent(typeof(CharacterController));
		CollisionFlags flags = controller.Move(moveDirection * Time.deltaTime);
		
		grounded = (flags & CollisionFlags.CollidedBelow) != 0;
	}
}
