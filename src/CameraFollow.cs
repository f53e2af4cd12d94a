/*
 * Follows a vehicle with a damped chase camera and drives the driving HUD around it: the
 * speedometer, the top-speed timer, the GPS arrow, ambulance checkpoints, rain lightning and the
 * end-of-level screenshot animation. ChangeCamera and BringDownCamera write the shared view fields
 * (distance, height, viewHeightRatio, the dampings, followVelocity), and Update reads them every
 * frame to place the camera behind the target and aim it. OnEnable must run first: it caches the
 * transform, restores the saved view preset, finds the vehicle and seeds the smoothing state.
 * Several helpers are started by name through InvokeRepeating, Invoke or StartCoroutine, so
 * renaming them breaks those calls silently.
 */
using System.Collections;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using SmartLocalization;

public class CameraFollow : MonoBehaviour
{

    //
    // Declaration
    //

    public Camera HUDCam;
    /// <summary>
    /// Replaced in OnEnable by the controller found on target.parent, so any Inspector value is
    /// ignored.
    /// </summary>
    public EVP.VehicleController Vehicle;

    public GameObject CockpitImage;
    public GameObject CurrentSeason;
    public GameObject[] Checkpoints;
    public GameObject SSCamera;
    public GameObject ScreenshotImage;
    public GameObject ScreenshotLoading;

    /// <summary>
    /// Follow point whose parent is the vehicle; view presets move its localPosition, for example
    /// onto the driver's seat, and Update places the camera relative to it.
    /// </summary>
    public Transform target;
    public Transform GPS;
    public Transform GPSDir;
    public Transform GPSIndctr;

    public Transform TopSpeedShine;

    public tk2dSprite ParkingSlot;

    public tk2dTextMesh SpeedometerTxt;
    public tk2dTextMesh HighSpeedText;
    public tk2dTextMesh BestHighSpeedText;
    public tk2dTextMesh CheckpointText;
    public tk2dTextMesh[] ScreenshotTexts;

    Transform m_transform;

    /// <summary>
    /// Shown on the screenshot card by ShowScreenshotAnim.
    /// </summary>
    public static int ScoreForScreenshot;
    /// <summary>
    /// Index of the next checkpoint to collect; once it equals Checkpoints.Length, the parking slot
    /// becomes the goal.
    /// </summary>
    int CurrentCheckpointIndex;
    /// <summary>
    /// View preset from 1 to 4; ChangeCamera increments it before applying, which is why OnEnable
    /// stores one less than the saved index.
    /// </summary>
    int CamPosIndex = 1;

    /// <summary>
    /// Horizontal distance of the camera behind the target, in world units.
    /// </summary>
    public float distance = 10.0f;
    /// <summary>
    /// Camera height above the target; viewHeightRatio times this is how far above the target the
    /// camera looks.
    /// </summary>
    public float height = 5.0f;
    public float viewHeightRatio = 0.5f;
    /// <summary>
    /// Damping values are multiplied by Time.deltaTime to form Lerp factors, so larger values make
    /// the camera stick closer.
    /// </summary>
    public float heightDamping = 2.0f;
    public float rotationDamping = 3.0f;

    // two extra smoothing variables
    Vector3 m_smoothLastPos = Vector3.zero;
    Vector3 m_smoothVelocity = Vector3.zero;
    /// <summary>
    /// Yaw in degrees that the camera swings toward; it comes from the smoothed velocity or from
    /// the vehicle heading.
    /// </summary>
    float m_smoothTargetAngle = 0;
    private Quaternion currentRotation;
    private Quaternion desiredRotation;
    private Quaternion rotation;

    /// <summary>
    /// Speed at or above which the high-speed timer runs, set to 70 percent of the vehicle's
    /// maximum forward speed.
    /// </summary>
    private float VehicleTopSpeed;
    /// <summary>
    /// Seconds in the current high-speed run, counted in 0.1 s steps by CalculateHighSpeedPoints.
    /// </summary>
    private float TmpSecs;
    /// <summary>
    /// Sum of all finished high-speed runs, reset on each OnEnable.
    /// </summary>
    public static float VehicleTotalTimeOnTopSpeed;
    private float xDeg = 0.0F;
    private float yDeg = 0.0F;

    /// <summary>
    /// Copies of the view settings taken when the camera is lowered in a parking area, used to
    /// restore it afterwards.
    /// </summary>
    private float dist;
    private float hght;
    private float hghtdamp;
    private float rotdamp;
    private float dsthgtratio;
    private bool fllwvel;

    public BoxCollider ParkColl1;
    public BoxCollider ParkColl2;

    public bool followVelocity;
    /// <summary>
    /// While true, ChangeCamera still plays its click but keeps the current preset.
    /// </summary>
    bool IsUnderBridge;
    bool IsSwipingWhileCam4;
    /// <summary>
    /// True while the camera is lowered (or lowering) inside a parking area; the rising loop
    /// watches it to stop early.
    /// </summary>
    bool CamUnderParking;
    /// <summary>
    /// True while the camera climbs back to the saved settings; a re-entry during this keeps the
    /// first saved copy.
    /// </summary>
    bool CamRising;
    /// <summary>
    /// Set once the current run beats the stored best, cleared when the shine animation ends.
    /// </summary>
    bool CrossedHighScore;
    bool IsOnHighSpeed;
    bool IsTutorialCamChanged;

    Vector3 tmpCenterPos;

    public AudioSource AudSrc;
    public AudioClip[] AudClips;

    Texture2D SSTexture;

    //
    // Methods
    //

    void OnEnable()
    {

        // Update reads and writes this cached transform every frame.
        m_transform = GetComponent<Transform>();

        // For example, a saved index of 3 becomes 2 here, and ChangeCamera raises it back to 3 and
        // applies that preset.
        CamPosIndex = GameConstants.CameraIndex - 1;
        ChangeCamera();

        // TopGear mode has no parking goal, so the GPS arrow is hidden.
        if (LevelSelectScreen.LevelMode == "TopGear")
            GPS.gameObject.SetActive(false);
        else
        {
            // Parenting to the vehicle makes GPSDir's local yaw after LookAt the bearing to the
            // goal relative to the vehicle's heading.
            GPSDir.parent = target.parent;
            // The up/down indicator is only polled, once a second, when the parking slot sits
            // above y = 2.
            if (ParkingSlot.transform.position.y > 2)
                InvokeRepeating("CheckGPSIndctr", 0, 1);
        }

        Vehicle = target.parent.GetComponent<EVP.VehicleController>();
        // For example, a maximum forward speed of 30 gives a threshold of 21.
        VehicleTopSpeed = Vehicle.maxSpeedForward - (Vehicle.maxSpeedForward * 0.3f);
        VehicleTotalTimeOnTopSpeed = 0;

        // Starts the self-restarting lightning loop for the whole session.
        if (GameConstants.LastSeasonSelected == "Rain")
            StartCoroutine("CauseLightning");

        if (LevelSelectScreen.LevelMode == "Buses" || LevelSelectScreen.LevelMode == "Trailers")
            CockpitImage.GetComponent<tk2dSprite>().SetSprite("Cockpit_Bus");

        // In ambulance mode only the first checkpoint is shown, and the parking slot stays hidden
        // until all checkpoints are collected.
        if (LevelSelectScreen.LevelMode == "Ambulances")
        {
            CurrentCheckpointIndex = 0;

            target.root.Find("AmbLights").gameObject.SendMessage("StartAmbulance");

            // Starts at 1 so Checkpoints[0] stays active as the first goal.
            for (int i = 1; i < Checkpoints.Length; i++)
            {
                if (GameConstants.LastSeasonSelected == "Night")
                    Checkpoints[i].GetComponent<Light>().enabled = true;

                Checkpoints[i].SetActive(false);
            }

            ParkingSlot.gameObject.SetActive(false);

            CheckpointText.transform.parent.gameObject.SetActive(true);

            // A relative 180-degree turn every 2 seconds, looped incrementally without end, spins
            // the checkpoint continuously.
            HOTween.To(Checkpoints[0].transform, 2.0f, new TweenParms().Prop("localRotation", Quaternion.Euler(0, 180f, 0), true).Loops(-1, LoopType.Incremental).Ease(EaseType.Linear));

            // Shows progress such as "0 / 5".
            CheckpointText.text = CurrentCheckpointIndex.ToString() + " / " + Checkpoints.Length;
        }

        // Seeding these stops the first Update from measuring velocity against the origin and
        // swinging the camera.
        m_smoothLastPos = target.position;
        m_smoothTargetAngle = target.eulerAngles.y;
    }

    /// <summary>
    /// From the cockpit view this advances to the next preset; in ambulance mode it first clears
    /// IsUnderBridge so the switch is not blocked.
    /// </summary>
    void CheckCamera()
    {
        if (CamPosIndex == 2)
        {
            ChangeCamera();
        }
        else if (LevelSelectScreen.LevelMode == "Ambulances")
        {
            IsUnderBridge = false;
            ChangeCamera();
        }
    }

    /// <summary>
    /// Compares the vehicle's height with the parking slot using a 1-unit dead band: 5 above the
    /// slot turns the indicator to 270 degrees, 5 below turns it to 90, and within 1 unit it is
    /// hidden.
    /// </summary>
    void CheckGPSIndctr()
    {
        if (target.position.y - ParkingSlot.transform.position.y > 1.0)
        {
            GPSIndctr.gameObject.SetActive(true);
            GPSIndctr.transform.localRotation = Quaternion.Euler(0, 0, 270);
        }
        else if (target.position.y - ParkingSlot.transform.position.y < -1.0)
        {
            GPSIndctr.gameObject.SetActive(true);
            GPSIndctr.transform.localRotation = Quaternion.Euler(0, 0, 90);
        }
        else
            GPSIndctr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sets the default cockpit preset directly, with no click sound and no cycling, and saves it
    /// as the camera index.
    /// </summary>
    void ChangeTutorialCamera()
    {
        CamPosIndex = 2;
        heightDamping = 10.0f;
        rotationDamping = 10.0f;

        target.transform.localPosition = new Vector3(-0.33f, 1.26f, 1.04f);
        distance = 0.15f;
        height = -0.02f;
        viewHeightRatio = 1.0f;
        followVelocity = false;
        CockpitImage.SetActive(true);

        GameConstants.CameraIndex = CamPosIndex;
    }

    void ChangeCamera()
    {
        // On tutorial step 5 the HUD camera is told once to resume play; the flag stops a repeat.
        if (HUD.TutorialObjectCounter == 5 && !IsTutorialCamChanged)
        {
            HUDCam.SendMessage("ResumeGameplayAfterCameraChange");
            IsTutorialCamChanged = true;
        }

        // The click plays even when IsUnderBridge then blocks the switch.
        if (GameConstants.IsSoundEnabled)
            AudSrc.PlayOneShot(AudClips[3]);

        if (IsUnderBridge)
            return;

        // Cycles the presets 1, 2, 3, 4, 1; for example 4 becomes 5, which wraps to 1.
        if (++CamPosIndex > 4)
            CamPosIndex = 1;

        if (CamPosIndex == 1)
        {
            // Preset 1 is a far chase view, 10 behind and 5 above, following the travel direction,
            // with the target shifted -2.22 on local x.
            heightDamping = 2.0f;
            rotationDamping = 3.0f;

            target.transform.localPosition = new Vector3(-2.22f, 0f, 0f);
            distance = 10.0f;
            height = 5.0f;
            viewHeightRatio = 0.5f;
            followVelocity = true;
            CockpitImage.SetActive(false);

            GameConstants.CameraIndex = CamPosIndex;
        }
        else if (CamPosIndex == 2)
        {
            // Preset 2 is the cockpit view: the target sits at a seat position for each mode, and
            // distance 0.15 puts the camera almost on it, with high damping so it stays fixed to
            // the vehicle.
            heightDamping = 10.0f;
            rotationDamping = 10.0f;

            if (LevelSelectScreen.LevelMode == "Ambulances")
                target.transform.localPosition = new Vector3(-0.45f, 1.37f, 2.134f);
            else if (LevelSelectScreen.LevelMode == "Buses")
                target.transform.localPosition = new Vector3(-0.6f, 1.97f, 3.97f);
            else if (LevelSelectScreen.LevelMode == "Trailers")
            {
                // In Trailers mode the vehicle named "Steel Blizzard" uses a seat further forward
                // than the others.
                if (target.root.name == "Steel Blizzard")
                    target.transform.localPosition = new Vector3(-0.43f, 1.86f, 1.91f);
                else
                    target.transform.localPosition = new Vector3(-0.43f, 1.86f, 0.89f);
            }
            else
                target.transform.localPosition = new Vector3(-0.33f, 1.26f, 1.04f);

            distance = 0.15f;

            if (LevelSelectScreen.LevelMode == "Trucks")
                height = 0.11f;
            else
                height = -0.02f;

            viewHeightRatio = 1.0f;
            // The cockpit view faces the vehicle's heading, not its travel direction.
            followVelocity = false;
            CockpitImage.SetActive(true);

            // Each preset saves its index so the next OnEnable restores it.
            GameConstants.CameraIndex = CamPosIndex;
        }
        else if (CamPosIndex == 3)
        {
            // Preset 3 is a close chase view; buses and trailers get more distance and height for
            // their size.
            heightDamping = 2.0f;
            rotationDamping = 3.0f;

            target.transform.localPosition = new Vector3(0, 0, 0);

            if (LevelSelectScreen.LevelMode == "Buses" || LevelSelectScreen.LevelMode == "Trailers")
            {
                distance = 8.0f;
                height = 5.0f;
            }
            else
            {
                distance = 5.0f;
                height = 3.5f;
            }

            viewHeightRatio = 0.32f;
            followVelocity = true;
            CockpitImage.SetActive(false);

            GameConstants.CameraIndex = CamPosIndex;
        }
        else if (CamPosIndex == 4)
        {
            // Preset 4 is a high overhead view that turns with the vehicle's heading rather than
            // its travel direction.
            heightDamping = 2.0f;
            rotationDamping = 3.0f;

            target.transform.localPosition = new Vector3(0, 0, 0);

            if (LevelSelectScreen.LevelMode == "Buses" || LevelSelectScreen.LevelMode == "Trailers")
            {
                distance = 3.0f;
                height = 17.5f;
            }
            else
            {
                distance = 5.0f;
                height = 16.75f;
            }

            viewHeightRatio = 0.4f;

            followVelocity = false;
            CockpitImage.SetActive(false);

            GameConstants.CameraIndex = CamPosIndex;
        }
    }

    /// <summary>
    /// Lowers the camera when status is true and raises it back when status is false; in the
    /// cockpit view it does nothing, so no settings are saved or restored there.
    /// </summary>
    IEnumerator BringDownCamera(bool status)
    {
        if (CamPosIndex == 2)
            yield break;

        if (status)
        {
            CamUnderParking = true;
            // The current view settings are saved here and restored when leaving the parking area.
            // A re-entry while the camera still rises keeps the settings saved on the first entry.
            if (!CamRising)
            {
                dist = distance;
                hght = height;
                hghtdamp = heightDamping;
                rotdamp = rotationDamping;
                fllwvel = followVelocity;

                tmpCenterPos = target.transform.localPosition;

                dsthgtratio = viewHeightRatio;
            }
            CamRising = false;

            heightDamping = 15.0f;
            rotationDamping = 15.0f;

            // Enlarging both parking colliders means the car must go further out to trigger the
            // exit than it did to enter.
            ParkColl1.size = new Vector3(35f, 21f, 45f);
            ParkColl2.size = new Vector3(17f, 7f, 41f);

            if (LevelSelectScreen.LevelMode == "Buses")
            {
                // For a bus at preset 3 (distance 8, height 5), each 0.05 s step takes off 0.5:
                // height reaches 3 after 4 steps, distance reaches 2 after 12, and the ratio stops
                // once it passes 0.7 (0.32 to 0.72 in 5 steps).
                while (distance > 2 || height > 3)
                {
                    // Exits early when the rising branch has cleared the flag.
                    if (CamUnderParking == false)
                        break;

                    distance -= distance > 2 ? 0.5f : 0;
                    height -= height > 3 ? 0.5f : 0;

                    target.transform.localPosition = new Vector3(tmpCenterPos.x, 0, 4.0f);
                    viewHeightRatio += viewHeightRatio < 0.7f ? 0.08f : 0;

                    yield return new WaitForSeconds(0.05f);
                }
            }
            else if (LevelSelectScreen.LevelMode == "Trailers")
            {
                while (distance > 2 || height > 3)
                {
                    if (CamUnderParking == false)
                        break;

                    distance -= distance > 2 ? 0.5f : 0;
                    height -= height > 3 ? 0.5f : 0;

                    target.transform.localPosition = new Vector3(tmpCenterPos.x, -0.3f, 2.35f);
                    viewHeightRatio += viewHeightRatio < 0.7f ? 0.08f : 0;

                    yield return new WaitForSeconds(0.01f);
                }
            }
            else if (LevelSelectScreen.LevelMode == "Ambulances")
            {
                while (distance > 2 || height > 3)
                {
                    if (CamUnderParking == false)
                        break;

                    // Ambulances step by only 0.02 every 0.05 s, so the descent is much slower
                    // than the other modes.
                    distance -= distance > 2 ? 0.02f : 0;
                    height -= height > 3 ? 0.02f : 0;

                    target.transform.localPosition = new Vector3(tmpCenterPos.x, 0.4f, 1.47f);
                    viewHeightRatio += viewHeightRatio < 0.7f ? 0.03f : 0;

                    yield return new WaitForSeconds(0.05f);
                }
            }
            else
            {
                // Other vehicles step 0.1 every 0.01 s down to distance 2 and height 2.3.
                while (distance > 2 || height > 2.3)
                {
                    if (CamUnderParking == false)
                        break;

                    distance -= distance > 2 ? 0.1f : 0;
                    height -= height > 2.3f ? 0.1f : 0;

                    target.transform.localPosition = new Vector3(tmpCenterPos.x, 0, 0);
                    viewHeightRatio += viewHeightRatio < 0.7f ? 0.03f : 0;

                    yield return new WaitForSeconds(0.01f);
                }
            }

            // In the lowered view the camera faces the vehicle's heading.
            followVelocity = false;
        }
        else if (CamUnderParking)
        {
            CamUnderParking = false;
            CamRising = true;

            // The target jumps back at once, while distance and height climb gradually.
            target.transform.localPosition = tmpCenterPos;

            while (distance < dist || height < hght)
            {
                // A re-entry lowers the camera again from here.
                if (CamUnderParking)
                    yield break;

                // Steps of 0.05 on a 0.001 s wait give about one step per frame; for example,
                // returning distance from 2 to 10 takes 160 steps.
                distance += distance < dist ? 0.05f : 0;
                height += height < hght ? 0.05f : 0;
                viewHeightRatio -= viewHeightRatio > dsthgtratio ? 0.03f : 0;

                yield return new WaitForSeconds(0.001f);
            }

            // The stepping can stop slightly off target, so the saved values are applied exactly
            // and the colliders return to their normal size.
            viewHeightRatio = dsthgtratio;
            ParkColl1.size = new Vector3(20f, 13f, 30f);
            ParkColl2.size = new Vector3(7f, 7f, 41f);
            distance = dist;
            height = hght;
            heightDamping = hghtdamp;
            rotationDamping = rotdamp;
            followVelocity = fllwvel;
            CamUnderParking = false;
            CamRising = false;
        }
    }


    //
    // Update
    //

    void Update()
    {
        // After parking is complete the cockpit overlay is hidden and the camera stops following,
        // because this returns before the follow code below.
        if (HUD.ParkingComplete)
        {
            CockpitImage.SetActive(false);
            return;
        }
        else
        {
            // Forward speed is shown times 3 and reverse speed as its plain absolute value, padded
            // to three digits: speed 12.4 shows "037" and -5 shows "005".
            SpeedometerTxt.text = (Vehicle.speed >= 0 ? (Vehicle.speed * 3) : (Vehicle.speed * -1)).ToString("000");

            // Keeps the season effect above the vehicle at a fixed height of 15.
            if (CurrentSeason != null)
                CurrentSeason.transform.position = new Vector3(target.position.x, 15, target.position.z);

            // The IsOnHighSpeed flag makes this fire once per crossing: it slides the panel in,
            // resets the timer and starts counting in 0.1 s steps.
            if (Vehicle.speed >= VehicleTopSpeed && !IsOnHighSpeed)
            {
                IsOnHighSpeed = true;
                TmpSecs = 0f;
                HOTween.To(HighSpeedText.transform.parent, .2f, new TweenParms().Prop("localPosition", new PlugVector3X(-0.65f)).Ease(EaseType.EaseOutBounce));
                HighSpeedText.scale = new Vector3(0.4f, 0.4f, 0.4f);
                InvokeRepeating("CalculateHighSpeedPoints", 0, 0.1f);

                BestHighSpeedText.text = LanguageManager.Instance.GetTextValue("Best") + " : " + GameConstants.GameBestHighSpeed.ToString("00.0") + " sec";
            }
            else if (Vehicle.speed < VehicleTopSpeed && IsOnHighSpeed)
            {
                IsOnHighSpeed = false;
                CancelInvoke("CalculateHighSpeedPoints");
                VehicleTotalTimeOnTopSpeed += TmpSecs;

                if (LevelSelectScreen.LevelMode == "TopGear")
                    HUDCam.gameObject.SendMessage("CheckLBTopGearScore");

                HOTween.To(HighSpeedText.transform.parent, .2f, new TweenParms().Prop("localPosition", new PlugVector3X(0.4f)).Ease(EaseType.EaseOutBounce).Delay(CrossedHighScore == true ? 1f : 0f));

                if (CrossedHighScore)
                {
                    TopSpeedShine.gameObject.SetActive(true);

                    if (GameConstants.IsSoundEnabled)
                        AudSrc.PlayOneShot(AudClips[0]);

                    // Only a run longer than the stored best replaces it and pulses the best-time
                    // label.
                    if (TmpSecs > GameConstants.GameBestHighSpeed)
                    {
                        GameConstants.GameBestHighSpeed = TmpSecs;
                        HOTween.From(BestHighSpeedText.transform, .2f, new TweenParms().Prop("localScale", new Vector3(10, 10, 10)).Ease(EaseType.EaseOutExpo));
                        BestHighSpeedText.text = LanguageManager.Instance.GetTextValue("Best") + " : " + GameConstants.GameBestHighSpeed.ToString("00.0") + " sec";
                    }

                    HOTween.To(TopSpeedShine, .2f, new TweenParms().Prop("localScale", new Vector3(3, 3, 3)).Ease(EaseType.Linear));
                    // After the shine finishes, it hides, resets its scale and clears the record
                    // flag for the next run.
                    HOTween.To(TopSpeedShine, .3f, new TweenParms().Prop("localPosition", new Vector3(1, 0.05f, -0.1f)).OnComplete(() =>
                    {
                        TopSpeedShine.gameObject.SetActive(false);
                        CrossedHighScore = false;
                        TopSpeedShine.transform.localScale = new Vector3(1, 1, 1);
                    }).Delay(0.5f).Ease(EaseType.Linear));
                }
            }

            if (LevelSelectScreen.LevelMode == "Ambulances")
            {
                // Points at the next checkpoint, or at the parking slot once every checkpoint has
                // been collected.
                if (CurrentCheckpointIndex >= Checkpoints.Length)
                    GPSDir.LookAt(ParkingSlot.transform);
                else
                    GPSDir.LookAt(Checkpoints[CurrentCheckpointIndex].transform);

                // The arrow turns in the screen plane by the negative relative bearing, so a goal
                // to the right tilts it clockwise.
                GPS.rotation = Quaternion.Euler(0, 0, -1 * GPSDir.localEulerAngles.y);
            }
            else if (LevelSelectScreen.LevelMode != "TopGear")
            {
                GPSDir.LookAt(ParkingSlot.transform);
                GPS.rotation = Quaternion.Euler(0, 0, -1 * GPSDir.localEulerAngles.y);
            }
        }

        // Calculate the current velocity for smoothing calculations
        Vector3 velocity = (target.position - m_smoothLastPos) / Time.deltaTime;
        // Stored for the next frame's position difference.
        m_smoothLastPos = target.position;

        // Ignore vertical movement
        velocity.y = 0;

        // Smooth velocity - this is the velocity of the 'ghost' camera that follows target
        if (velocity.magnitude > 1.0f)
        {
            // A 1 unit per second floor keeps the angle from drifting while parked, and the factor
            // 5 * deltaTime eases the ghost velocity toward the real one.
            m_smoothVelocity = Vector3.Lerp(m_smoothVelocity, velocity, 5.0f * Time.deltaTime);

            // Update angle based on smooth velocity
            m_smoothTargetAngle = Mathf.Atan2(m_smoothVelocity.x, m_smoothVelocity.z) * Mathf.Rad2Deg;
        }

        //Use only if camera faces to the same direction as of the vehicle
        if (!followVelocity)
            m_smoothTargetAngle = target.eulerAngles.y;

        // Height is damped on its own so bumps and slopes do not jerk the view.
        float wantedHeight = target.position.y + height;
        float currentRotationAngle = m_transform.eulerAngles.y;
        float currentHeight = m_transform.position.y;

        // Damp the rotation around the y-axis
        currentRotationAngle = Mathf.LerpAngle(currentRotationAngle, m_smoothTargetAngle, rotationDamping * Time.deltaTime);

        // Damp the height
        currentHeight = Mathf.Lerp(currentHeight, wantedHeight, heightDamping * Time.deltaTime);

        // Convert angle of ghost to a rotation quaternion
        Quaternion currentRotation = Quaternion.Euler(0, currentRotationAngle, 0);

        // Set the position of the camera on the x-z plane to distance meters behind 'target'
        m_transform.position = target.position;
        // For example, a yaw of 0 with distance 10 puts the camera 10 units toward -z from the
        // target.
        m_transform.position -= currentRotation * Vector3.forward * distance;

        // Set the height of the camera
        Vector3 m_TransformPosition = m_transform.position; m_TransformPosition.y = currentHeight;
        m_transform.position = m_TransformPosition;

        // Always look at the target
        m_transform.LookAt(target.position + Vector3.up * height * viewHeightRatio);
    }

    /// <summary>
    /// Swings the chase angle half a turn when moving faster than 1.5; Update overwrites the angle
    /// each frame that the velocity branch or the heading rule applies.
    /// </summary>
    void ChangeCameraFacing()
    {
        if (Vehicle.speed > 1.5f)
            m_smoothTargetAngle -= 180;
    }

    /// <summary>
    /// Wraps by 360 once and then clamps; for example, -400 becomes -40 before the clamp.
    /// </summary>
    static float ClampAngle(float angle, float min, float max)
    {
        if (angle < -360)
        {
            angle += 360;
        }
        if (angle > 360)
        {
            angle -= 360;
        }

        return Mathf.Clamp(angle, min, max);
    }

    /// <summary>
    /// Runs every 0.1 s while at top speed; after 25 calls the label reads "02.5 sec".
    /// </summary>
    void CalculateHighSpeedPoints()
    {
        TmpSecs += 0.1f;
        HighSpeedText.text = TmpSecs.ToString("00.0") + " sec";

        if (TmpSecs > GameConstants.GameBestHighSpeed)
        {
            // Moves the shine to its start point so the exit branch can sweep it across.
            CrossedHighScore = true;
            TopSpeedShine.localPosition = new Vector3(0.05f, 0.05f, -0.1f);
        }
    }

    /// <summary>
    /// The integer Range excludes its maximum, so the first wait is 3 or 4 seconds and the gap
    /// between strikes is 7 to 14 seconds; ambient light flickers 0, 1, 0, 1 and then the coroutine
    /// restarts itself by name.
    /// </summary>
    IEnumerator CauseLightning()
    {
        yield return new WaitForSeconds(Random.Range(3, 5));

        if (GameConstants.IsSoundEnabled)
            AudSrc.PlayOneShot(AudClips[2], 1f);

        RenderSettings.ambientIntensity = 0.0f;

        yield return new WaitForSeconds(0.25f);

        RenderSettings.ambientIntensity = 1.0f;

        yield return new WaitForSeconds(0.15f);

        RenderSettings.ambientIntensity = 0.0f;

        yield return new WaitForSeconds(0.1f);

        RenderSettings.ambientIntensity = 1.0f;

        yield return new WaitForSeconds(Random.Range(7, 15));

        StartCoroutine("CauseLightning");
    }

    /// <summary>
    /// Stops the current checkpoint's spin and hides it, advances the index, and updates the
    /// counter, for example to "1 / 5".
    /// </summary>
    void CheckPointCollected()
    {
        HOTween.Kill(Checkpoints[CurrentCheckpointIndex].transform);

        if (GameConstants.IsSoundEnabled)
            AudSrc.PlayOneShot(AudClips[1]);

        Checkpoints[CurrentCheckpointIndex++].SetActive(false);
        CheckpointText.text = CurrentCheckpointIndex.ToString() + " / " + Checkpoints.Length;

        // After the last checkpoint the parking slot appears and the counter is hidden; otherwise
        // the next checkpoint is shown and starts spinning.
        if (CurrentCheckpointIndex >= Checkpoints.Length)
        {
            ParkingSlot.gameObject.SetActive(true);
            CheckpointText.transform.parent.gameObject.SetActive(false);
        }
        else
        {
            Checkpoints[CurrentCheckpointIndex].SetActive(true);
            HOTween.To(Checkpoints[CurrentCheckpointIndex].transform, 2.0f, new TweenParms().Prop("localRotation", Quaternion.Euler(0, 180, 0), true).Loops(-1, LoopType.Incremental).Ease(EaseType.Linear));
        }
    }

    void ShowScreenshotAnim()
    {
        // The camera is moved under this child of the vehicle, so the shot turns with the point's
        // rotation.
        Transform screenshotPoint = target.parent.Find("Screenshot Point");

        if (LevelSelectScreen.LevelMode == "Ambulances")
            target.root.Find("AmbLights").gameObject.SendMessage("StopAmbulance");

        // A random yaw in 20-degree steps, from 0 to 340 degrees.
        screenshotPoint.rotation = Quaternion.Euler(0, Random.Range(0, 18) * 20, 0);

        transform.parent = screenshotPoint;

        // The card shows the level number, the score and the vehicle's root object name.
        ScreenshotTexts[0].text = LevelSelectScreen.LevelNumber.ToString();
        ScreenshotTexts[1].text = ScoreForScreenshot.ToString();
        ScreenshotTexts[2].text = target.root.name;

        transform.localPosition = new Vector3(0f, 1.65f, -30f);
        transform.localRotation = Quaternion.Euler(15f, -1.5f, 0f);

        // The camera starts 30 units back and flies in to 5 units back in 0.3 s.
        HOTween.To(transform, .3f, new TweenParms().Prop("localPosition", new Vector3(0, 1.65f, -5f)).Ease(EaseType.EaseOutQuint));

        int roll = Random.Range(1, 4);
        // roll is 1, 2 or 3, giving a starting tilt of -7, 7 or 0 degrees that eases back to the
        // set rotation.
        HOTween.From(transform, .3f, new TweenParms().Prop("localRotation", Quaternion.Euler(0f, 1.65f, roll == 2 ? 7 : roll == 1 ? -7 : 0)).Ease(EaseType.EaseOutQuint));
    }

    /// <summary>
    /// Keeps the captured texture, then shows the preview image and shrinks it from scale 1 to its
    /// set scale after a 0.5 s delay, hiding it at the end; TopGear first moves it to a corner at
    /// half scale.
    /// </summary>
    void ScreenshotReady(Texture2D SSTxtr)
    {
        SSTexture = SSTxtr;

        if (LevelSelectScreen.LevelMode == "TopGear")
        {
            ScreenshotImage.transform.localPosition = new Vector3(-1.05f, -0.6f, -1.37f);
            ScreenshotImage.transform.localScale = new Vector3(.5f, .5f, .5f);
        }

        ScreenshotImage.gameObject.SetActive(true);

        HOTween.From(ScreenshotImage.transform, .5f, new TweenParms().Prop("localScale", new Vector3(1f, 1f, 1f)).Ease(EaseType.EaseInCirc).OnComplete(() =>
        {
            ScreenshotImage.gameObject.SetActive(false);
        }).Delay(0.5f));
    }

    /// <summary>
    /// Shows the loading overlay and hides it after a fixed 5 seconds through
    /// CloseScreenshotLoading.
    /// </summary>
    void ShareImage()
    {
        ScreenshotLoading.SetActive(true);
        Invoke("CloseScreenshotLoading", 5f);
    }

    void CloseScreenshotLoading()
    {
        ScreenshotLoading.SetActive(false);
    }
}
