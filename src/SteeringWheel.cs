/*
 * Turns a touch dragged around an on-screen wheel into a steering value. Each frame, Update calls
 * CheckWheel, which raycasts touches from HUDCam and takes the first one that hits layer 10. It
 * adds the change in that touch's angle around the wheel centre to angleSum, clamped to plus or
 * minus rotAngle. SteeringRotation (angleSum divided by rotAngle) and the touching and
 * over-steering flags are static, so other code can read them. Once the finger lifts, angleSum
 * decays toward zero. CheckMouseWheel follows the same steps using the mouse.
 */
using UnityEngine;

public class SteeringWheel : MonoBehaviour {
	public Camera HUDCam;
	int FingerID;
	float firstAngle = 0;
	float myFirstAngle = 0;
	static int rotAngle = 90;
	static float ONE_UPON_ROTANGLE = 1f / rotAngle;
	float previousAngle = 0;
	float angleSum = 0;
	bool stoppedBlinking = false;
	public static float SteeringRotation = 0;
	
	public static bool IsTouchingSteering = false;
	public static bool IsOverSteering = false;
		 
	void Start () {
		// Start replaces the static initial value of 90 with 270, so the wheel turns at most 270
		// degrees each way and SteeringRotation spans -1 to 1.
		rotAngle = 270;
		ONE_UPON_ROTANGLE = 1 / (float)rotAngle;
		Input.simulateMouseWithTouches = true;
	}
	// Update is called once per frame
	void Update () {
		CheckWheel();
		// Over-steering means the wheel is turned more than 100 of its 270 degrees either way.
		if (Mathf.Abs(angleSum) > 100)
			IsOverSteering = true;
		else
			IsOverSteering = false;
	}
	
	void CheckMouseWheel(){	
		if (Input.GetMouseButton(0))
		{
			RaycastHit hit;
	        Ray ray = HUDCam.ScreenPointToRay(Input.mousePosition);
			if(Physics.Raycast(ray,out hit))
			{
				if(hit.collider.gameObject.layer == 10){
					IsTouchingSteering = true;
					if(Vector3.Distance(hit.point,transform.position) > 0.02f){
						if(firstAngle == 0){
							myFirstAngle = transform.eulerAngles.z;
							firstAngle = Mathf.Atan2((hit.point.x - transform.position.x), (hit.point.y - transform.position.y)) *180/Mathf.PI;
							previousAngle = (firstAngle + 360)%360;
						}else{
							float angle = Mathf.Atan2((hit.point.x - transform.position.x), (hit.point.y - transform.position.y)) *180/Mathf.PI;
							angle = (angle + 360)%360;
							if(Mathf.Abs(angle - previousAngle) > 300){
								if((angle - previousAngle) < 0){
									angleSum += ((360) + (angle - previousAngle));
								}else{
									angleSum += ((angle - previousAngle) - 360);
								}
							}else{
								angleSum += (angle-previousAngle);
							}
							angleSum = Mathf.Clamp(angleSum, -rotAngle, rotAngle);
							previousAngle = angle;
								
						}
					}
				}
			}
		}
		else
		{
			firstAngle = 0;
			previousAngle = 0;
			angleSum *= 0.8f;
			IsTouchingSteering = false;
			if(Mathf.Abs(angleSum) < 1 )
				angleSum = 0;
		}
		SteeringRotation = angleSum * ONE_UPON_ROTANGLE;
		transform.eulerAngles = new Vector3(0,0, -angleSum);
	}
	
	
	void CheckWheel(){	
		Touch myTouch;
		RaycastHit hit;
		
		if(isGameObjectTouched(this.name, out myTouch, out hit )){
			IsTouchingSteering = true;
			FingerID = myTouch.fingerId;
			// A zero firstAngle marks a new grab, so the first frame only records the starting
			// angle and the wheel doesn't jump to the finger.
			if(firstAngle == 0){
				myFirstAngle = transform.eulerAngles.z;
				firstAngle = Mathf.Atan2((hit.point.x- transform.position.x), (hit.point.y - transform.position.y)) *180/Mathf.PI;
				previousAngle = (firstAngle + 360)%360;
			}else{
				float angle = Mathf.Atan2((hit.point.x - transform.position.x), (hit.point.y - transform.position.y)) *180/Mathf.PI;
				angle = (angle + 360)%360;
				// Crossing 0/360 produces a jump of over 300 degrees; for example, previous 350
				// and angle 10 give -340, corrected to +20.
				if(Mathf.Abs(angle - previousAngle) > 300){
					if((angle - previousAngle) < 0){
						angleSum += ((360) + (angle - previousAngle));
					}else{
						angleSum += ((angle - previousAngle) - 360);
					}
				}else{
					angleSum += (angle-previousAngle);
				}
				angleSum = Mathf.Clamp(angleSum, -rotAngle, rotAngle);
				previousAngle = angle;
				
			}
		}
		else{
			// If the steering finger is still down but has slid off the wheel, the current angle
			// is held instead of released.
			for(int i = 0; i < Input.touchCount; ++i){
				if(FingerID == Input.GetTouch(i).fingerId){
					return;	
				}
			}
			IsTouchingSteering = false;
			firstAngle = 0;
			previousAngle = 0;
			// Once released, angleSum shrinks by 15% each frame and snaps to zero below one
			// degree.
			angleSum *= 0.85f;
			if(Mathf.Abs(angleSum) < 1 )
				angleSum = 0;
			FingerID = -1;
		}
		SteeringRotation = angleSum * ONE_UPON_ROTANGLE;
		transform.eulerAngles = new Vector3(0,0, -angleSum);
	
	}
	bool isGameObjectTouched(string objName, out Touch touchInfo, out RaycastHit hitInfo){
	    int i = 0;
	    while(i < Input.touchCount)
	    {
	        Touch t = Input.GetTouch(i);
	        Vector2 point = t.position;
	        RaycastHit hit;
	        Ray ray = HUDCam.ScreenPointToRay(point);
	        if (Physics.Raycast(ray, out hit))
	        {
				if(hit.collider.gameObject.layer == 10)
				{
		            touchInfo = t;
		            hitInfo = hit;
		            return true;
				}
	        }
	        i++;
	    }
	    touchInfo = new Touch();
	    hitInfo = new RaycastHit();
	    return false;
	}
}
