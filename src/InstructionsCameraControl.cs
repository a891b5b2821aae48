/*
 * Orbits the camera around target at the distance it starts with. Dragging with the right mouse
 * button or left alt held, or pressing the arrow keys, changes the static angles x and y, which
 * are clamped to small ranges. The transform is rebuilt only in frames where an angle or the
 * distance changed.
 */
using UnityEngine;

[System.Serializable]
public class InstructionsCameraControl : MonoBehaviour {
	static InstructionsCameraControl() {
	}

    public virtual void Start () {
		Vector3 angles = transform.eulerAngles;
		x = angles.y;
		y = angles.x;
		distance = Vector3.Distance( transform.position, target.position );
		prevd = distance;
		transform.LookAt( target );
	}
	
    // Updates the position based on user input and can be redefined
    public virtual void LateUpdate () {
            if ( Input.GetMouseButton( 1 ) || Input.GetKey( "left alt" ) ) {
                x -= Input.GetAxis ( "Mouse X" ) * 6;
                y += Input.GetAxis ( "Mouse Y" ) * 4;
            }
			if ( Input.GetKey( "up" ) ) y += 1;
			if ( Input.GetKey( "down" ) ) y -= 1;
			if ( Input.GetKey( "left" ) ) x += 1;
			if ( Input.GetKey( "right" ) ) x -= 1;
            // y stays within -15 to 20 degrees and x within -20 to 20 degrees.
            y = ClampAngle( y, -15, 20 );
           	x = ClampAngle( x, -20, 20 );
        
        if (distance != prevd || x != prevx || y != prevy) {
            Quaternion rotation = Quaternion.Euler( y, x, 0);
            // Rotating (0,0,-distance) places the camera distance units behind the target along
            // its view direction, so it keeps facing the target.
            Vector3 position = rotation * new Vector3( 0, 0, -distance ) + target.position;

            transform.rotation = rotation;
            transform.position = position;
        }
		prevx=x;
		prevy=y;
		prevd=distance;
	}
	
    // This makes angles verify within limits
    public static float ClampAngle( float angle, float min, float max) {
        // One 360 wrap happens before clamping, so -370 becomes -10 and stays -10 inside -15 to
        // 20.
        if ( ! ( angle >= -360 ) )
            angle += 360;
        if ( ! ( angle <= 360 ) )
            angle -= 360;
        return Mathf.Clamp( angle, min, max );
	}
	public virtual void Main () {
	}

	// This transform stores the point where the camera will point
	public Transform target;
	private float distance;
	public static float x;
	public static float y;
	private float prevx;
	private float prevy;
	private float prevd;
}
