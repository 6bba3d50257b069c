/*
 * Turns the object each frame to face its previous position, then applies a fixed offset rotation.
 * From the third frame after enable onward, it limits the z-angle change per frame.
 */
using UnityEngine;

public class OrientTouchFrosting : MonoBehaviour
{
	private Vector3 lastPosition;
	private Quaternion lastRotation;
	
	public float m_MaxRotationPerFrame = 10f;

	private int m_FrameToBeginRestrainingRotation = 3;
	private int frameCount = 0;

	void Start()
	{
		lastPosition = transform.position;
		lastRotation = transform.rotation;
	}

	void OnEnable()
	{
		frameCount = 0;

		lastPosition = transform.position;
		lastRotation = transform.rotation;
	}

	void Update()
	{
		// Rotate to orient with board input
		transform.LookAt( lastPosition );
		transform.Rotate( 0 , 90 , -90 );

		if ( frameCount >= m_FrameToBeginRestrainingRotation )
		{
			float fDeltaZAngle;
			Quaternion newRot = transform.rotation;
			fDeltaZAngle = newRot.eulerAngles.z - lastRotation.eulerAngles.z;

			//Wrap the angle if it goes past 180
			if(Mathf.Abs (fDeltaZAngle) > 180)
				fDeltaZAngle = (360f - Mathf.Abs (fDeltaZAngle)) * -(Mathf.Sign (fDeltaZAngle));

			if( Mathf.Abs( fDeltaZAngle ) > m_MaxRotationPerFrame)
			{
				// Restarts from last frame's rotation and turns by at most the limit, e.g. -20
				// with limit 10 gives -10.
				transform.rotation = lastRotation;
				transform.Rotate( new Vector3( 0, 0, m_MaxRotationPerFrame * Mathf.Sign( fDeltaZAngle )));
			}
		}

		lastPosition = transform.position;
		lastRotation = transform.rotation;
		frameCount += 1;
	}
}
