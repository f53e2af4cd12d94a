/*
 * Runs the vehicle-selection screen that comes before a level. It spawns the city and either the
 * level prefab or, in TopGear mode, one of five random spawn poses. It then creates every vehicle
 * of the chosen mode as a hidden kinematic object and lets the player step through them, buy them
 * and pick a season, while the camera orbits the shown vehicle by touch or by slow automatic
 * rotation. Awake fills CarInitalPosition and several CF fields that Start relies on, and Start
 * starts the ChangeSeason and ChangeCar coroutines. CarSelectButtonPressed acts on string
 * commands. Its "GoPark" command spends one fuel unit and schedules StartLevel, which hands the
 * chosen vehicle to CameraFollow, destroys the other vehicles and the unused season effect, then
 * removes this component. GameConstants statics hold coins, stars, fuel, purchases and unlock
 * flags that outlive the scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using Holoville.HOTween;
using Holoville.HOTween.Plugins.Core;
using SmartLocalization;

public class CameraTouchOrbit : MonoBehaviour {
	
	/// <summary>
	/// Instantiated once in Awake. Its CompleteCity component supplies the park and bridge
	/// colliders, the season switch, the sun sprite, the night lights and the line sprites used
	/// below.
	/// </summary>
	public GameObject CityPrefab;
	
	[Space(10)]
	public CameraFollow CF;

	/// <summary>
	/// The "GoPark" fade-out callbacks reset this text to local position (0.51, 0.01, 0) and opaque
	/// red, ready for the next use.
	/// </summary>
	public tk2dTextMesh FuelDecreaseText;
	public GameObject LockIcon, FuelTutPopup, SeasonLockPopup, FuelShine;
	
	/// <summary>
	/// Prefab arrays for each mode. Each Trailers prefab must have children named "&lt;prefab
	/// name&gt;_Front" and "&lt;prefab name&gt;_Back", because Start looks them up by name.
	/// </summary>
	public GameObject[] Cars, Trucks, Buses, Trailers, Ambulances;
	/// <summary>
	/// BottomStripButtons is read by fixed index: 0 and 1 are the arrows, 3 the top-speed text, 4
	/// the name, 5 the drive button, 6 and 7 the pieces that swap with it by lock state, 8 the name
	/// shadow, 10 and 11 the coin and star counters, and 12 and 13 the power-ups. The names of
	/// entries 0–5 must begin with RT, LT, UP or DN. SeasonLocks 0–2 are shown for unlocked night,
	/// snow and rain, and 3–5 for the locked ones.
	/// </summary>
	public GameObject[] BottomStripButtons, SeasonsPrefab, SeasonLocks, TruckObjects;
	
	GameObject City;
	
	// every level should have this
	public GameObject FuelMeter, CarLockedPopup;

	/// <summary>
	/// Holds the vehicles in the same order as VehicleTopSpeeds, and CurrentVehicleIndex points
	/// into both. In TopGear mode the order is Cars, Trucks, Buses, Ambulances, Trailers.
	/// </summary>
	public List<GameObject> CurrentVehicleCollections;
	/// <summary>
	/// Instances of SeasonsPrefab. The code treats entry 0 as the rain effect (a particle system
	/// with collision and an AudioSource) and entry 1 as the snow effect.
	/// </summary>
	private List <GameObject> LoadedSeasons;
	/// <summary>
	/// Holds maxSpeedForward × 3 for each vehicle, shown as mph by ChangeCar.
	/// </summary>
	private List <float> VehicleTopSpeeds;

	// Normal levels
	public Transform CarInitalPosition, SeasonIndicator, SeasonInfo;

	// Camera Stuff

	private Vector3 TargetPosition;
	/// <summary>
	/// Being static, this keeps its value across scene loads, so returning to this screen shows the
	/// last vehicle picked. TopGear mode overwrites it with a lookup by name.
	/// </summary>
	public static int CurrentVehicleIndex;

	/// <summary>
	/// Orbit radius, meaning how far the camera sits from TargetPosition. Start sets it per mode: 5
	/// for cars and trucks, 7 for ambulances, and 10 for buses, trailers and TopGear.
	/// </summary>
	public int distance;
	
	
	/// <summary>
	/// Accumulated yaw (xDeg) and pitch (yDeg) in degrees. Only yDeg is clamped, to
	/// yMinLimit..yMaxLimit, while xDeg grows without bound.
	/// </summary>
	private float xDeg = 0.0f;
    private float yDeg = 0.0f;
    public int yMinLimit = -80, yMaxLimit = 80;

    /// <summary>
    /// rotation holds the last blended camera rotation. LateUpdate also uses it to place the
    /// camera.
    /// </summary>
    private Quaternion currentRotation, desiredRotation, rotation;

    /// <summary>
    /// Sets the direction of the idle orbit. It follows the sign of the last horizontal touch
    /// delta, and a zero delta counts as counter-clockwise.
    /// </summary>
    private bool RotatingClockwise = true;

    /// <summary>
    /// IsChangingCar makes "GoPark" ignore presses while ChangeCar is swapping vehicles. DontBlink
    /// is true only for the first ChangeSeason call from Start, so the screen does not fade on
    /// entry.
    /// </summary>
    bool IsChangingCar, DontBlink = true;

    /// <summary>
    /// UpdateFuelMeter reads exactly 20 fuel segments, so this array needs at least 20 entries.
    /// </summary>
    public tk2dSprite[] FuelBar;
    public tk2dSlicedSprite FadeScreen;

    /// <summary>
    /// Start resolves these from BottomStripButtons, and only outside the tutorial.
    /// </summary>
    tk2dTextMesh CarName, CarNameBlack, VehicleTopSpeed, VehiclePrice;
    public tk2dTextMesh TotalCoinsHUD, TotalStarsHUD, LevelNumber,
    SeasonName, SeasonLockInfo, SeasonRewardText, SeasonLockPopupText;
	CompleteCity CityMesh;

	/// <summary>
	/// AudClips[0] plays on button presses, car changes and season changes, and AudClips[1] plays
	/// when a season unlocks for the first time.
	/// </summary>
	public AudioSource AudSrc;
	public AudioClip[] AudClips;
	
	public Material[] AllVehicleMaterials;
    
	/// <summary>
	/// Runs before Start, so City, CarInitalPosition and the CF fields are ready when Start reads
	/// them.
	/// </summary>
	void Awake(){

		City = (GameObject)Instantiate (CityPrefab);
		GameObject Level;

		if (LevelSelectScreen.LevelMode != "TopGear"){
			
			// Resource path built from the level number. For example, normal level 7 loads
			// "Levels/7" and precision level 7 loads "Precision/7".
			if (SplashScreen.isNormalLevel)
				Level = (GameObject)Instantiate (Resources.Load ( "Levels/" + LevelSelectScreen.LevelNumber));
			else
				Level = (GameObject)Instantiate (Resources.Load ( "Precision/" + LevelSelectScreen.LevelNumber));

			HUD.LevelInstance = Level.GetComponent<Level>();

			// The tutorial uses the start pose nested under the level's "Tut_1" child.
			if (GameConstants.IsTutorialOn)
				CarInitalPosition = Level.transform.Find("Tut_1").Find("Car Initial Position");
			else
				CarInitalPosition = Level.transform.Find("Car Initial Position");

			if (!GameConstants.IsTutorialOn)
				CF.ParkingSlot = Level.transform.Find("Parking Spot").GetComponent<tk2dSprite>();
			else{
				// The tutorial parking slot starts hidden.
				CF.ParkingSlot = Level.transform.Find("Tut Parking Spot").GetComponent<tk2dSprite>();
				CF.ParkingSlot.gameObject.SetActive(false);
			}

			// Only Ambulance levels pass a checkpoint list to CameraFollow.
			if (LevelSelectScreen.LevelMode == "Ambulances")
				CF.Checkpoints = Level.transform.Find("Checkpoints").GetComponent<Checkpoints>().CheckpointObjects;
			
		}
		else {
			
			// The integer Range excludes its upper bound, so Rnd is 1 to 5 and one of the five
			// branches below always sets the pose.
			int Rnd = UnityEngine.Random.Range (1, 6);
			// This new object serves as CarInitalPosition for the rest of the screen and later as
			// CF.GPSDir.
			GameObject SpawnPoint = new GameObject ();
			
			if (Rnd == 1){
				SpawnPoint.transform.position = new Vector3 (-53, 0, -25);
				SpawnPoint.transform.rotation = Quaternion.Euler( 0, 100,  0);
			}
			else if (Rnd == 2){
				SpawnPoint.transform.position = new Vector3 (-80, 0, -61.38f);
				SpawnPoint.transform.rotation = Quaternion.Euler(  0, 21,  0);
			}
			else if (Rnd == 3){
				SpawnPoint.transform.position = new Vector3 (90, 0, 9);
				SpawnPoint.transform.rotation = Quaternion.Euler(  0, 170,  0);
			}
			else if (Rnd == 4){
				SpawnPoint.transform.position = new Vector3 (-21, 0, -111);
				SpawnPoint.transform.rotation = Quaternion.Euler(  0, 95,  0);
			}
			else if (Rnd == 5){
				SpawnPoint.transform.position = new Vector3 (-37.3f, 0, 22.6f);
				SpawnPoint.transform.rotation = Quaternion.Euler(  0, -20,  0);
			}

			CarInitalPosition = SpawnPoint.transform;

			// In TopGear mode, button 5 shows the "Btn_Drive" sprite.
			BottomStripButtons[5].GetComponent<tk2dSprite>().SetSprite("Btn_Drive");

		}
			
	}

	/// <summary>
	/// Start runs after Awake, so City and CarInitalPosition already exist here.
	/// </summary>
	void Start () {
		
		// needed by every level
		CityMesh = City.GetComponent<CompleteCity>();
		CF.ParkColl1 = CityMesh.ParkingCollider;
        CF.ParkColl2 = CityMesh.BridgeCollider;

		CurrentVehicleCollections = new List <GameObject> ();

		// Outside the tutorial the full selection screen is built. The tutorial instead takes the
		// else branch and goes straight to "GoPark".
		if (!GameConstants.IsTutorialOn){
			
			// needed levelwise
			LoadedSeasons = new List<GameObject>();
			VehicleTopSpeeds = new List<float> ();

			// Assigning Textmesh without Slots

			VehicleTopSpeed = BottomStripButtons[3].GetComponent<tk2dTextMesh>();
			CarName = BottomStripButtons[4].GetComponent<tk2dTextMesh>();
			CarNameBlack = BottomStripButtons[8].GetComponentInChildren<tk2dTextMesh>();
			VehiclePrice = BottomStripButtons[6].GetComponentInChildren<tk2dTextMesh>();
			TotalCoinsHUD = BottomStripButtons[10].GetComponentInChildren<tk2dTextMesh>();
			TotalStarsHUD = BottomStripButtons[11].GetComponentInChildren<tk2dTextMesh>();
			
			// Level number
			
			if (LevelSelectScreen.LevelNumber > 0)
				LevelNumber.text = "Level - " + LevelSelectScreen.LevelNumber.ToString();
			else if (LevelSelectScreen.LevelNumber == 0)
				LevelNumber.text = "";
			
			UpdateCoinsAndStars();

			CurrentVehicleCollections = new List <GameObject>();
			HUD.ChoosingCar = true;

			// Each vehicle is spawned one step further along x at y = -5, because the += runs
			// before use: the first goes to (5,-5,0), the second to (10,-5,0), and so on.
			// ChangeCar swaps vehicles between these parked spots and the start pose.
			int VehicleX = 0;
			
			// Every season effect is placed 15 units above the start pose and hidden. ChangeSeason
			// activates the one that matches.
			for (int i = 0; i < SeasonsPrefab.Length; i++){
				GameObject Season = (GameObject)Instantiate (SeasonsPrefab[i]);
				Season.transform.position = CarInitalPosition.position + new Vector3 (0, 15, 0);
				
				LoadedSeasons.Add(Season);
				Season.SetActive(false);	
			}
			
			// Night mode
			if (GameConstants.GameTotalStars >= 100){
				SeasonLocks[0].SetActive(true);
				SeasonLocks[3].SetActive(false);
				
				if (!GameConstants.IsNightUnlocked){
					HOTween.From(SeasonLocks[0].transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2, 2, 2))
				                                             .Delay(1f)
				                                             .Ease(EaseType.Linear));
					GameConstants.IsNightUnlocked = true;
					
					if (GameConstants.IsSoundEnabled)
						AudSrc.PlayOneShot (AudClips[1]);
				}
			}
			else{
				SeasonLocks[0].SetActive(false);
				SeasonLocks[3].SetActive(true);
			}
			if (GameConstants.GameTotalStars >= 50){
				SeasonLocks[1].SetActive(true);
				SeasonLocks[4].SetActive(false);
				if (!GameConstants.IsSnowUnlocked){
					HOTween.From(SeasonLocks[1].transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2, 2, 2))
				             .Delay(1f)
				             .Ease(EaseType.Linear));
					GameConstants.IsSnowUnlocked = true;
					
					if (GameConstants.IsSoundEnabled)
						AudSrc.PlayOneShot (AudClips[1]);
				}
			}
			else{
				SeasonLocks[1].SetActive(false);
				SeasonLocks[4].SetActive(true);
			}
			if (GameConstants.GameTotalStars >= 12){
				SeasonLocks[2].SetActive(true);
				if (!GameConstants.IsRainUnlocked){
					HOTween.From(SeasonLocks[2].transform, 0.5f, new TweenParms().Prop("localScale", new Vector3(2, 2, 2), true)
				             .Delay(1f)
				             .Ease(EaseType.Linear));
					GameConstants.IsRainUnlocked = true;
					if (GameConstants.IsSoundEnabled)
						AudSrc.PlayOneShot (AudClips[1]);
				}
				SeasonLocks[5].SetActive(false);
			}
			else{
				SeasonLocks[2].SetActive(false);
				SeasonLocks[5].SetActive(true);
			}

			// Season Info

			if (LevelSelectScreen.LevelMode == "TopGear")
				SeasonInfo.gameObject.SetActive(false);
			else
				SeasonInfo.localPosition = new Vector3 (0.15f, 0.65f, 0);

			// Applies the stored season without a fade, because DontBlink is still true.
			StartCoroutine ("ChangeSeason", GameConstants.LastSeasonSelected);
			
			// In each mode branch, vehicles are made kinematic so they hold still while on
			// display. Each is renamed to its prefab name so that price, purchase and
			// TopGearVehicle lookups match. If the array is empty, distance stays as it was.
			if (LevelSelectScreen.LevelMode == "Cars"){
				for (int i = 0; i < Cars.Length; i++) {
					var vehicle = (GameObject)Instantiate (Cars[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Cars[i].name;
					
					CurrentVehicleCollections.Add (vehicle);
					vehicle.SetActive (false);
					
					distance = 5;
				}
			}
			else if (LevelSelectScreen.LevelMode == "Buses"){
				for (int i = 0; i < Buses.Length; i++) {
					var vehicle = (GameObject)Instantiate (Buses[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Buses[i].name;
					
					CurrentVehicleCollections.Add (vehicle);
					vehicle.SetActive (false);
					
					distance = 10;
				}
			}
			else if (LevelSelectScreen.LevelMode == "Ambulances"){
				for (int i = 0; i < Ambulances.Length; i++) {
					var vehicle = (GameObject)Instantiate (Ambulances[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Ambulances[i].name;
					
					CurrentVehicleCollections.Add (vehicle);
					vehicle.SetActive (false);
					
					distance = 7;
				}
			}
			else if (LevelSelectScreen.LevelMode == "Trucks"){
				for (int i = 0; i < Trucks.Length; i++) {
					var vehicle = (GameObject)Instantiate (Trucks[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Trucks[i].name;
					
					CurrentVehicleCollections.Add (vehicle);
					vehicle.SetActive (false);
					
					distance = 5;
				}
			}
			else if (LevelSelectScreen.LevelMode == "Trailers"){
				// A trailer is a two-part vehicle. Its top speed comes from the front part, and
				// both halves are made kinematic because the root has no Rigidbody of its own
				// here.
				for (int i = 0; i < Trailers.Length; i++) {
					var vehicle = (GameObject)Instantiate (Trailers[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					
					vehicle.name = Trailers[i].name;

					Transform FrontTruck = vehicle.transform.Find(vehicle.name + "_Front");
					Transform BackTruck = vehicle.transform.Find(vehicle.name + "_Back");
					
					VehicleTopSpeeds.Add(FrontTruck.GetComponent <EVP.VehicleController>().maxSpeedForward * 3);
					FrontTruck.GetComponent<Rigidbody>().isKinematic = true;
					BackTruck.GetComponent<Rigidbody>().isKinematic = true;
					vehicle.SetActive(false);
					
					CurrentVehicleCollections.Add (vehicle);
					distance = 10;

					// Lifts the start pose to y = 0.2 for trailer levels. Repeating this on every
					// pass gives the same result.
					CarInitalPosition.position = new Vector3 (CarInitalPosition.position.x, 0.2f, CarInitalPosition.position.z);

				}
			}

			// if top gear mode
			else if (LevelSelectScreen.LevelMode == "TopGear"){
				
				for (int i = 0; i < Cars.Length; i++) {
					var vehicle = (GameObject)Instantiate (Cars[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Cars[i].name;
					
					vehicle.SetActive (false);
					CurrentVehicleCollections.Add (vehicle);
				}
				
				for (int i = 0; i < Trucks.Length; i++) {
					var vehicle = (GameObject)Instantiate (Trucks[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Trucks[i].name;
					
					vehicle.SetActive (false);
					CurrentVehicleCollections.Add (vehicle);
				}
				
				for (int i = 0; i < Buses.Length; i++) {
					var vehicle = (GameObject)Instantiate (Buses[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Buses[i].name;
					
					vehicle.SetActive (false);
					CurrentVehicleCollections.Add (vehicle);
				}
				
				for (int i = 0; i < Ambulances.Length; i++) {
					var vehicle = (GameObject)Instantiate (Ambulances[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					vehicle.GetComponent<Rigidbody>().isKinematic = true;
					
					VehicleTopSpeeds.Add(vehicle.GetComponent<EVP.VehicleController>().maxSpeedForward * 3);
					vehicle.name = Ambulances[i].name;
					
					vehicle.SetActive (false);
					CurrentVehicleCollections.Add (vehicle);
				}
				
				for (int i = 0; i < Trailers.Length; i++) {
					var vehicle = (GameObject)Instantiate (Trailers[i], new Vector3 (VehicleX += 5, -5, 0), CarInitalPosition.rotation);
					
					vehicle.name = Trailers[i].name;
					
					Transform FrontTruck = vehicle.transform.Find(vehicle.name + "_Front");
					Transform BackTruck = vehicle.transform.Find(vehicle.name + "_Back");
					
					VehicleTopSpeeds.Add(FrontTruck.GetComponent <EVP.VehicleController>().maxSpeedForward * 3);
					FrontTruck.GetComponent<Rigidbody>().isKinematic = true;
					BackTruck.GetComponent<Rigidbody>().isKinematic = true;
					
					vehicle.SetActive(false);
					CurrentVehicleCollections.Add (vehicle);
				}
				
				distance = 10;
				
			}

			// now that all the cars are ready, deal with the list
			if (LevelSelectScreen.LevelMode == "TopGear"){
				for (int i = 0; i < CurrentVehicleCollections.Count; i++) {
					if (GameConstants.TopGearVehicle == CurrentVehicleCollections[i].name) {
						// assign index
						CurrentVehicleIndex = i;
						break;
					}
				}
			}

			// Only the selected vehicle moves to the start pose and is shown, and its position
			// becomes the orbit centre.
			CurrentVehicleCollections [CurrentVehicleIndex].transform.position = CarInitalPosition.position;
			CurrentVehicleCollections [CurrentVehicleIndex].gameObject.SetActive (true);
			TargetPosition = CarInitalPosition.position;
			
			// Intro
			
			var sideButtonDirection = BottomStripButtons[0].name.Substring(0, 2);
			HOTween.To (BottomStripButtons[0].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (
						(sideButtonDirection == "RT") ? -1 : ((sideButtonDirection == "LT") ? 1 : 0) , 
						(sideButtonDirection == "UP") ? -1 : ((sideButtonDirection == "DN") ? 1 : 0), 
						0), true).Ease(EaseType.Linear));
			
			sideButtonDirection = BottomStripButtons[1].name.Substring(0, 2);
			HOTween.To (BottomStripButtons[1].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (
						(sideButtonDirection == "RT") ? -1 : ((sideButtonDirection == "LT") ? 1 : 0) , 
						(sideButtonDirection == "UP") ? -1 : ((sideButtonDirection == "DN") ? 1 : 0), 
						0), true).Ease(EaseType.Linear));
			
			sideButtonDirection = BottomStripButtons[2].name.Substring(0, 2);
			HOTween.To (BottomStripButtons[2].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (
						(sideButtonDirection == "RT") ? -1 : ((sideButtonDirection == "LT") ? 1 : 0) , 
						(sideButtonDirection == "UP") ? -1 : ((sideButtonDirection == "DN") ? 1 : 0), 
						0), true).Ease(EaseType.Linear));
			
			sideButtonDirection = BottomStripButtons[4].name.Substring(0, 2);
			HOTween.To (BottomStripButtons[4].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (
						(sideButtonDirection == "RT") ? -1 : ((sideButtonDirection == "LT") ? 1 : 0) , 
						(sideButtonDirection == "UP") ? -1 : ((sideButtonDirection == "DN") ? 1 : 0), 
						0), true).Ease(EaseType.Linear));

			// "NoSide" matches neither branch in ChangeCar, so it only refreshes the name, price,
			// speed, arrows and lock state for the current vehicle.
			StartCoroutine ("ChangeCar", "NoSide");

			// Intro

			HOTween.To (BottomStripButtons[10].transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (1, 0, 0), true).Ease(EaseType.Linear));
			HOTween.To (BottomStripButtons[11].transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (-1, 0, 0), true).Ease(EaseType.Linear));

			// The fuel meter moves to an absolute local x of 0.7, and StartLevel sends it back to
			// −1.
			HOTween.To (FuelMeter.transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (0.7f, FuelMeter.transform.localPosition.y, FuelMeter.transform.localPosition.z), false).Ease(EaseType.Linear));
		}

		else{
			// The tutorial uses only Cars[0], spawned directly at the start pose, and starts at
			// once. Because IsTutorialOn is set, "GoPark" skips the fuel tutorial and invokes
			// StartLevel.
			var vehicle = (GameObject)Instantiate (Cars[0], CarInitalPosition.position, CarInitalPosition.rotation);
			vehicle.GetComponent<Rigidbody>().isKinematic = true;
			vehicle.name = Cars[0].name;

			CurrentVehicleCollections.Add (vehicle);
			distance = 5;

			CarSelectButtonPressed("GoPark");
		}

		// Sets the initial pitch and yaw, and turns only 2% of the way toward them, matching the
		// touch blending in LateUpdate.
		yDeg = ClampAngle (yDeg, yMinLimit, yMaxLimit);
        desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
        currentRotation = transform.rotation;
        rotation = Quaternion.Lerp(currentRotation, desiredRotation, 0.02f);
        transform.rotation = rotation;

        UpdateFuelMeter ();
	}
	
	/// <summary>
	/// Segment i is shown only when i &lt; CurrentFuelLevel. With fuel 7, for example, segments 0–6
	/// are visible and 7–19 are hidden.
	/// </summary>
	public void UpdateFuelMeter(){
		for (int i = 0; i < 20; i++){
			FuelBar[i].gameObject.SetActive((i < GameConstants.CurrentFuelLevel));
		}
	}

	/// <summary>
	/// Each power-up icon slides one unit left over one second. Any other string does nothing.
	/// </summary>
	void ShowPowerUpDuringGameplay(string Power){
		if (Power == "LT_Invincibility"){
			// power up
			HOTween.To (BottomStripButtons[12].transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (-1, 0, 0), true).Ease(EaseType.Linear));
		}
		else if (Power == "LT_Freeze")
			HOTween.To (BottomStripButtons[13].transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (-1, 0, 0), true).Ease(EaseType.Linear));
	}

	/// <summary>
	/// GetKey is true every frame the key is held. The season popup closes first, and the
	/// car-locked popup closes only when the season popup is not open.
	/// </summary>
	void Update(){
		if (Input.GetKey (KeyCode.Escape)){
			if (SeasonLockPopup.activeSelf)
				SeasonLockPopup.SetActive(false);
			else if (CarLockedPopup.activeSelf){
				CarLockedPopup.SetActive (false);
			}
		}
	}
	
	/// <summary>
	/// Runs after the other updates so the camera moves last each frame. It does nothing in the
	/// tutorial, where CameraFollow takes over at once.
	/// </summary>
	void LateUpdate () {

		if (GameConstants.IsTutorialOn)
			return;

		if (Input.touchCount > 0)
        {
            // Only the first touch is read. Horizontal drag turns yaw and vertical drag turns
            // pitch, with no scaling of the pixel delta.
            Touch touch = Input.GetTouch(0);

            xDeg += touch.deltaPosition.x;
            yDeg -= touch.deltaPosition.y;
            
            if (touch.deltaPosition.x > 0)
            	RotatingClockwise = true;
            else
            	RotatingClockwise = false;

            yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);

            desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
            currentRotation = transform.rotation;

            // Each frame the camera blends 2% of the way toward the target rotation, so it trails
            // the finger smoothly.
            rotation = Quaternion.Lerp(currentRotation, desiredRotation, 0.02f);
            transform.rotation = rotation;
        }

        // orbit
        else
        {
        	
        	// With no touch, yaw drifts 0.1° per frame in the last swipe direction, and the blend
        	// is faster at 4% per frame.
        	if (!RotatingClockwise)
        		xDeg -= 0.1f;
        	else
        		xDeg += 0.1f;
           
            yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);

            desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
            currentRotation = transform.rotation;

            rotation = Quaternion.Lerp(currentRotation, desiredRotation, 0.04f);
            transform.rotation = rotation;
        }

		// Places the camera distance units behind the target along its view direction. With
		// identity rotation and distance 5, for example, it sits at TargetPosition − (0, 0, 5).
		transform.position = TargetPosition - rotation * Vector3.forward * distance;
	}

	/// <summary>
	/// Wraps the angle by one turn only when it is beyond ±360, then clamps it. For example, 370
	/// becomes 10 and stays 10 within −80..80, while −400 becomes −40.
	/// </summary>
	static float ClampAngle(float angle, float min, float max) {
		
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;

        return Mathf.Clamp(angle, min, max);
    }

    void UpdateCoinsAndStars(){
		// The "000" format pads to at least three digits, so 7 coins shows "007". Stars show
		// against a fixed total of 510.
		TotalCoinsHUD.text = GameConstants.GameTotalCoins.ToString("000");
		TotalStarsHUD.text = GameConstants.GameTotalStars.ToString("000") + "/510";
	}

	/// <summary>
	/// Swaps the shown vehicle with its neighbour. The outgoing vehicle is hidden and moved to the
	/// neighbour's parked spot, which keeps every parked spot in use. After 0.1 s the neighbour
	/// moves to the start pose, and after another 0.1 s it is shown. For example, going Right from
	/// index 2 sends car 2 to car 3's spot, and car 3 to the start. At either end of the list
	/// nothing moves, but the labels still refresh.
	/// </summary>
	IEnumerator ChangeCar(string WhichSide){
		IsChangingCar = true;

		if (GameConstants.IsSoundEnabled)
			AudSrc.PlayOneShot (AudClips[0]);

		LockIcon.SetActive (false);
		
		if (WhichSide == "Right"){
			if (CurrentVehicleIndex < CurrentVehicleCollections.Count - 1){
				
				CurrentVehicleCollections [CurrentVehicleIndex].gameObject.SetActive (false);
				CurrentVehicleCollections [CurrentVehicleIndex].transform.position = CurrentVehicleCollections [CurrentVehicleIndex + 1].transform.position;
				CurrentVehicleIndex++;
				
				yield return new WaitForSeconds (0.1f);
				
				CurrentVehicleCollections [CurrentVehicleIndex].transform.position = CarInitalPosition.position;
				
				yield return new WaitForSeconds (0.1f);
				
				CurrentVehicleCollections [CurrentVehicleIndex].gameObject.SetActive (true);
				
			}
		}
		else if (WhichSide == "Left"){
			if (CurrentVehicleIndex > 0){
				CurrentVehicleCollections [CurrentVehicleIndex].gameObject.SetActive (false);
				CurrentVehicleCollections [CurrentVehicleIndex].transform.position = CurrentVehicleCollections [CurrentVehicleIndex - 1].transform.position;
				CurrentVehicleIndex--;
				
				yield return new WaitForSeconds (0.1f);
				
				CurrentVehicleCollections [CurrentVehicleIndex].transform.position = CarInitalPosition.position;
				
				yield return new WaitForSeconds (0.1f);
				
				CurrentVehicleCollections [CurrentVehicleIndex].gameObject.SetActive (true);
			}
		}
		
		// Assign money and top speed text
		CarName.text = CurrentVehicleCollections [CurrentVehicleIndex].name;
		CarNameBlack.text = CurrentVehicleCollections [CurrentVehicleIndex].name;
		// Top speed uses the localised "TopSpeed" label followed by the stored value and "mph".
		VehicleTopSpeed.text = LanguageManager.Instance.GetTextValue("TopSpeed") + "  " + VehicleTopSpeeds [CurrentVehicleIndex] + " mph";
		// The price is looked up by the vehicle name set in Start. "BuyWithCoins" later parses
		// this text back into a number.
		VehiclePrice.text = GameConstants.GetVehiclePrice(CarName.text).ToString ();

		// Disable arrows

		BottomStripButtons[1].gameObject.SetActive ((CurrentVehicleIndex < CurrentVehicleCollections.Count - 1));
		BottomStripButtons[0].gameObject.SetActive ((CurrentVehicleIndex > 0));

		// Vehicle lock
		
		if (!GameConstants.GetPurchaseStatus (CurrentVehicleCollections [CurrentVehicleIndex].name)){
			LockIcon.SetActive (true);
			
			HOTween.To (BottomStripButtons[5].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (0, -0.72f, -0.12f), false).Ease(EaseType.Linear));
			HOTween.To (BottomStripButtons[6].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[6].transform.localPosition.x, 0.29f, -0.12f), false).Ease(EaseType.Linear));
			HOTween.To (BottomStripButtons[7].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[7].transform.localPosition.x, 0.29f, -0.12f), false).Ease(EaseType.Linear));
		}
		else{
			HOTween.To (BottomStripButtons[5].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (0, 0.29f, -0.12f), false).Ease(EaseType.Linear));
			HOTween.To (BottomStripButtons[6].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[6].transform.localPosition.x, -0.72f, -0.12f), false).Ease(EaseType.Linear));
			HOTween.To (BottomStripButtons[7].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[7].transform.localPosition.x, -0.72f, -0.12f), false).Ease(EaseType.Linear));
		}
		// From here on "GoPark" is accepted again.
		IsChangingCar = false;
	}

	/// <summary>
	/// Dispatches string commands. A click sound plays for every command, including unknown ones.
	/// </summary>
	void CarSelectButtonPressed(string str){

		if (GameConstants.IsSoundEnabled)
			AudSrc.PlayOneShot (AudClips[0]);

		// Records the current scene and vehicle name in Store before loading the garage, so it can
		// open on this vehicle and return here.
		if (str == "GoToGarage"){
			Store.PreviousScreen = SceneManager.GetActiveScene().name;
			Store.GoToThisVehicle = CurrentVehicleCollections[CurrentVehicleIndex].name;
			SceneManager.LoadSceneAsync ("Garage");
		}

		else if (str == "BuyWithCoins"){
			// buy with coins
			if (GameConstants.GameTotalCoins >= int.Parse (VehiclePrice.text)){
				
				// deduct coins
				GameConstants.GameTotalCoins -= int.Parse (VehiclePrice.text);
				
				GameConstants.SetPurchaseStatus (CarName.text, true);
				UpdateCoinsAndStars ();
				
				LockIcon.SetActive (false);
				
				// Changing touch button
				
				if (BottomStripButtons[3].transform.localPosition.y < 0){
					HOTween.To (BottomStripButtons[5].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (0, 0.29f, -0.12f), false).Ease(EaseType.Linear));
					HOTween.To (BottomStripButtons[6].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[6].transform.localPosition.x, -0.72f, -0.12f), false).Ease(EaseType.Linear));
					HOTween.To (BottomStripButtons[7].transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3 (BottomStripButtons[7].transform.localPosition.x, -0.72f, -0.12f), false).Ease(EaseType.Linear));
				}
				
				GameConstants.OwnedVehicles++;
				
			}
			else{
				// popup for not sufficient coins
				CarLockedPopup.SetActive (true);
			}
		}

		else if (str == "CloseCarLockedPopup"){
			CarLockedPopup.SetActive (false);
		}

		else if (str == "GoPark"){
			// Presses are ignored while the drive button is still sliding or a car change is
			// running.
			if (HOTween.IsTweening (BottomStripButtons[5].transform) || IsChangingCar)
				return;

			// Blocks starting in a locked season using the same star thresholds as Start (12, 50
			// and 100). This path spends no fuel.
			if (GameConstants.LastSeasonSelected == "Rain" && GameConstants.GameTotalStars < 12){
				SeasonLockPopupText.text = string.Format(LanguageManager.Instance.GetTextValue("CollectToUnlockRaIn"), "12", LanguageManager.Instance.GetTextValue("Rain"));
				SeasonLockPopup.SetActive (true);
			}else if (GameConstants.LastSeasonSelected == "Snow" && GameConstants.GameTotalStars < 50){
				SeasonLockPopupText.text = string.Format(LanguageManager.Instance.GetTextValue("CollectToUnlockRaIn"), "50", LanguageManager.Instance.GetTextValue("Snow"));
				SeasonLockPopup.SetActive (true);
			}else if (GameConstants.LastSeasonSelected == "Night" && GameConstants.GameTotalStars < 100){
				SeasonLockPopupText.text = string.Format(LanguageManager.Instance.GetTextValue("CollectToUnlockRaIn"), "100", LanguageManager.Instance.GetTextValue("Night"));
				SeasonLockPopup.SetActive (true);
			}
			else {
				// Show stage info
				LockIcon.SetActive (false);
				// Moves the lock icon off to x = −5 as well as hiding it.
				LockIcon.transform.localPosition = new Vector3 (-5, 0, 0);

				// Slides the season panel away. While this tween runs, ChangeSeason ignores
				// requests.
				HOTween.To (SeasonInfo, 0.6f , new TweenParms().Prop("localPosition", new Vector3
				                                                         (1.5f , 0.65f, 0), false).Ease(EaseType.EaseInCubic));
				
				// The shine object is visible only while its one-second slide runs.
				HOTween.To (FuelShine.transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (0.3f, 0, 0), true)
				            .OnStart(delegate {
					FuelShine.gameObject.SetActive (true);
				})
				            .OnComplete (delegate {
					FuelShine.gameObject.SetActive (false);
				})
				            .Ease(EaseType.EaseInCubic));
				
				// On first play the fuel tutorial popup replaces the drive button. This branch
				// does not schedule StartLevel, while StartLevel itself closes the popup.
				if (!GameConstants.IsFuelTutorialShown && !GameConstants.IsTutorialOn){
					
					BottomStripButtons[5].SetActive (false);
					FuelTutPopup.SetActive (true);
					GameConstants.IsFuelTutorialShown = true;
					
					// Animates the top lit segment, at index CurrentFuelLevel − 1. With fuel 5,
					// for example, FuelBar[4] drops 0.15 and fades, and the decrement below then
					// makes fuel 4.
					HOTween.To (FuelBar[GameConstants.CurrentFuelLevel - 1].transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3 (0, -0.15f, 0), true).Delay(0.3f).Ease(EaseType.EaseInCubic));
					HOTween.To (FuelBar[GameConstants.CurrentFuelLevel - 1], 0.5f, new TweenParms().Prop("color", new PlugColor(new Color32(0, 0, 0, 0)), true).Delay(0.3f).Ease(EaseType.EaseInCubic));
					
					FuelDecreaseText.gameObject.SetActive (true);
					HOTween.To (FuelDecreaseText.transform, 1, new TweenParms().Prop("localPosition", new Vector3 (0.1f, 0, 0), true));
					HOTween.To (FuelDecreaseText, 2, new TweenParms().Prop("color", new PlugColor(new Color32(0, 0, 0, 0)), true).OnComplete (delegate{
						FuelDecreaseText.transform.localPosition = new Vector3 (0.51f, 0.01f, 0);
						FuelDecreaseText.gameObject.SetActive (false);
						FuelDecreaseText.color = new Color32(255, 0, 0, 255);
					}));
					
				}
				else{
					HOTween.To (FuelBar[GameConstants.CurrentFuelLevel - 1].transform, 0.5f, new TweenParms().Prop("localPosition", new Vector3 (0, -0.15f, 0), true).Ease(EaseType.EaseInCubic));
					HOTween.To (FuelBar[GameConstants.CurrentFuelLevel - 1], 0.5f, new TweenParms().Prop("color", new PlugColor(new Color32(0, 0, 0, 0)), true).Ease(EaseType.EaseInCubic));
					
					FuelDecreaseText.gameObject.SetActive (true);
					HOTween.To (FuelDecreaseText.transform, 1, new TweenParms().Prop("localPosition", new Vector3 (0.1f, 0, 0), true));
					HOTween.To (FuelDecreaseText, 2, new TweenParms().Prop("color", new PlugColor(new Color32(0, 0, 0, 0)), true).OnComplete (delegate{
						FuelDecreaseText.transform.localPosition = new Vector3 (0.51f, 0.01f, 0);
						FuelDecreaseText.gameObject.SetActive (false);
						FuelDecreaseText.color = new Color32(255, 0, 0, 255);
					}));
					
					// Starts the level after 0.7 s, once the fuel animations have mostly played.
					Invoke ("StartLevel", 0.7f);
				}
				
				// Runs after the indexing above, which needs the value from before the spend.
				GameConstants.CurrentFuelLevel--;
			}
		}

		else if (str == "SeasonNo"){
			SeasonLockPopup.SetActive (false);
		}else if (str == "BackToLevelSelect"){
			SceneManager.LoadSceneAsync ("3_LevelSelectScreen");
		}
	}

	/// <summary>
	/// Loads the chosen vehicle into play and hands control to the gameplay camera. It is invoked
	/// by "GoPark".
	/// </summary>
	void StartLevel(){

		FuelTutPopup.SetActive (false);

		// Some truck levels put a load prefab on the truck's "Truck Load" child, chosen by level
		// number. Several levels share a prefab: for example 39, 85, 22 and 18 all use index 8.
		if (LevelSelectScreen.LevelMode == "Trucks"){
			if (LevelSelectScreen.LevelNumber == 3 || LevelSelectScreen.LevelNumber == 61){
				Instantiate (TruckObjects[0], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 6 || LevelSelectScreen.LevelNumber == 66
			          || LevelSelectScreen.LevelNumber == 95){
				Instantiate (TruckObjects[1], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 8 || LevelSelectScreen.LevelNumber == 70){
				Instantiate (TruckObjects[2], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 10 || LevelSelectScreen.LevelNumber == 75){
				Instantiate (TruckObjects[3], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 14 || LevelSelectScreen.LevelNumber == 80){
				Instantiate (TruckObjects[4], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 19){
				Instantiate (TruckObjects[5], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 28 || LevelSelectScreen.LevelNumber == 90){
				Instantiate (TruckObjects[6], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 35){
				Instantiate (TruckObjects[7], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 39 || LevelSelectScreen.LevelNumber == 85){
				Instantiate (TruckObjects[8], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 44){
				Instantiate (TruckObjects[9], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 50 || LevelSelectScreen.LevelNumber == 55){
				Instantiate (TruckObjects[10], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}else if (LevelSelectScreen.LevelNumber == 22 || LevelSelectScreen.LevelNumber == 18){
				Instantiate (TruckObjects[8], CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").position,
				             CurrentVehicleCollections [CurrentVehicleIndex].transform.Find("Truck Load").rotation);
			}
		}

		// Animate Side Buttons

		for (int i = 0; i < 6; i ++){
			
			var sideButtonDirection = BottomStripButtons[i].name.Substring(0, 2);
			HOTween.To (BottomStripButtons[i].transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (
				(sideButtonDirection == "RT") ? 1 : ((sideButtonDirection == "LT") ? -1 : 0) , 
				(sideButtonDirection == "UP") ? 1 : ((sideButtonDirection == "DN") ? -1 : 0), 
				0), true).Ease(EaseType.Linear));
		}
		
		HOTween.To (BottomStripButtons[10].transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3 (-1, 0, 0), true).Ease(EaseType.Linear));
		HOTween.To (BottomStripButtons[11].transform, 0.6f, new TweenParms().Prop("localPosition", new Vector3 (1, 0, 0), true).Ease(EaseType.Linear));

		HOTween.To (FuelMeter.transform, 1f, new TweenParms().Prop("localPosition", new Vector3 (-1, FuelMeter.transform.localPosition.y, 
		                                                                                        FuelMeter.transform.localPosition.z), false).Ease(EaseType.Linear));

		// These four names are the two-part trailer vehicles. The camera follows the front half's
		// CentrePoint, and the back half gets its sleep prevention turned on and physics enabled.
		// CarName.text equals the vehicle name here because ChangeCar set it.
		if (CurrentVehicleCollections [CurrentVehicleIndex].name == "Freightranger 230" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Prime Fueler" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Steel Blizzard" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Blue Slinger") {
			
			Transform FrontTruck = CurrentVehicleCollections[CurrentVehicleIndex]
				.transform.Find (CarName.text + "_Front");

			CF.target = FrontTruck.Find ("CentrePoint");
			
			Transform BackTruck = CurrentVehicleCollections[CurrentVehicleIndex]
				.transform.Find (CarName.text + "_Back");
			BackTruck.transform.GetComponent <RigidbodySleepPrevention>().enabled = true;
			BackTruck.GetComponent<Rigidbody>().isKinematic = false;
		}
		else{
			CF.target = CurrentVehicleCollections [CurrentVehicleIndex].transform.Find ("CentrePoint");
		}
		
		CF.GPSDir = CarInitalPosition;

		// Also enable controls
		if (CurrentVehicleCollections [CurrentVehicleIndex].name == "Freightranger 230" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Prime Fueler" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Steel Blizzard" ||
		    CurrentVehicleCollections [CurrentVehicleIndex].name == "Blue Slinger") {
			// For two-part vehicles this passes the front half, the parent of CentrePoint, not the
			// root. Other vehicles pass the root.
			tk2dCamera.Instance.SendMessage ("ShowControls", CF.target.parent.gameObject);
		} else {
			tk2dCamera.Instance.SendMessage ("ShowControls", 
			                                 CurrentVehicleCollections [CurrentVehicleIndex]);	
		}

		// SHOW THIS FOR EVERY LEVEL

		if (!GameConstants.IsTutorialOn) {
			// The above prefabs contain season looks specifically for that level
			if (LoadedSeasons [0].activeSelf) {
			
				CF.CurrentSeason = LoadedSeasons [0];
			
				// play particle sound
				LoadedSeasons [0].gameObject.GetComponent<AudioSource> ().Play ();
			
			} else {
				Destroy (LoadedSeasons [0]);
			}
		
			if (LoadedSeasons [1].activeSelf) {
				CF.CurrentSeason = LoadedSeasons [1];
			} else {
				Destroy (LoadedSeasons [1]);
			}
		}
		
		// same steps for every level
		CF.enabled = true;
		// The chosen vehicle is removed from the list before the loop below, so it is the only one
		// not destroyed. Its physics turns on through CF.target.parent.
		CurrentVehicleCollections.Remove (CurrentVehicleCollections[CurrentVehicleIndex]);
		CF.target.parent.gameObject.GetComponent<Rigidbody>().isKinematic = false;

		foreach (GameObject vehicle in CurrentVehicleCollections){
			Destroy (vehicle);
		}
		
		if (GameConstants.RemainingInvinciblePowerUps > 0)
			ShowPowerUpDuringGameplay ("LT_Invincibility");
		if (GameConstants.RemainingFreezePowerUps > 0)
			ShowPowerUpDuringGameplay ("LT_Freeze");

		// Removing this component stops the orbit in LateUpdate, so CameraFollow alone moves the
		// camera from here on.
		Destroy (gameObject.GetComponent<CameraTouchOrbit>());
	}
	
	// Changing Stuff
	
	IEnumerator ChangeSeason(string WhichSeason){

		if (GameConstants.IsSoundEnabled)
			AudSrc.PlayOneShot (AudClips[0]);

		if(HOTween.IsTweening(SeasonInfo))
			yield break;

		GameConstants.LastSeasonSelected = WhichSeason;

		float i;

		if (!DontBlink){
			FadeScreen.gameObject.SetActive(true);
			
			// The fade rises in ten 0.1 alpha steps with at least 0.01 s wait between each.
			for (i = 0; i < 1; i+= 0.1f){
				FadeScreen.color = new Color (0, 0, 0, i);
				yield return new WaitForSeconds (0.01f);
			}
		}
						
		// Season switching
		
		if (WhichSeason == "Day"){
			
			// Day has no reward or lock text, hides both effects, and sets linear fog from 0 to
			// 150.
			SeasonName.text = LanguageManager.Instance.GetTextValue("Mode") + " " + LanguageManager.Instance.GetTextValue("Day");
			SeasonRewardText.text = "No reward";
			SeasonLockInfo.text = " ";
			SeasonIndicator.localPosition = new Vector3 (-0.774f, -0.077f, -0.1f);
			
			LoadedSeasons[0].SetActive (false);
			LoadedSeasons[1].SetActive (false);
			
			CityMesh.SendMessage ("ChangeSeason", 1);
			
			Camera.main.backgroundColor = new Color32 (113, 187, 217, 255);
			RenderSettings.ambientSkyColor = new Color32 (255 , 255, 255, 255);
			RenderSettings.ambientIntensity = 1;
			RenderSettings.fog = true;
			RenderSettings.fogColor = new Color32 (160, 243, 255, 255);
			RenderSettings.fogMode = FogMode.Linear;
			RenderSettings.fogStartDistance = 0;
			RenderSettings.fogEndDistance = 150;

			CityMesh.NightModeLights.SetActive (false);
			CityMesh.Sun.gameObject.SetActive(true);
			CityMesh.Sun.SetSprite ("sun");
			
			foreach (tk2dSprite Line in CityMesh.CityLines)
				Line.color = new Color (Line.color.r, Line.color.g, Line.color.b, 255);
			
			BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
			
		}
		
		else if (WhichSeason == "Night"){

			SeasonIndicator.localPosition = new Vector3 (0.796f, -0.077f, -0.1f);
			
			LoadedSeasons[0].SetActive (false);
			LoadedSeasons[1].SetActive (false);
			
			CityMesh.SendMessage ("ChangeSeason", 2);
			
			SeasonName.text = LanguageManager.Instance.GetTextValue("Mode") + " " + LanguageManager.Instance.GetTextValue("Night");
			SeasonRewardText.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonInfo"), "^GFFCD31FFFF6900FF200^ ");
			// Below the season's star threshold, the lock text appears and the drive button is
			// greyed to 170. Otherwise the text is blank and the button turns white.
			if (GameConstants.GameTotalStars < 100){
				SeasonLockInfo.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonLock"), "^GFFCD31FFFF6900FF100^ ");
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32 (170, 170, 170, 255);
			}
			else{
				SeasonLockInfo.text = " ";
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
			}
			
			Camera.main.backgroundColor = new Color32 (0, 0, 0, 255);
			RenderSettings.ambientSkyColor = new Color32 (83 , 166, 209, 255);
			RenderSettings.ambientIntensity = 0.4f;
			RenderSettings.fog = false;
			
			CityMesh.NightModeLights.SetActive (true);
			
			CityMesh.Sun.gameObject.SetActive(true);
			CityMesh.Sun.SetSprite ("Moon");

			// Night dims the city lines to 0.3 alpha.
			foreach (tk2dSprite Line in CityMesh.CityLines)
				Line.color = new Color (Line.color.r, Line.color.g, Line.color.b, 0.3f);
		}
		
		else if (WhichSeason == "Snow"){
			
			SeasonIndicator.localPosition = new Vector3 (0.28f, -0.077f, -0.1f);
			
			LoadedSeasons[0].SetActive (false);
			LoadedSeasons[1].SetActive (true);
			
			CityMesh.SendMessage ("ChangeSeason", 3);
			
			SeasonName.text = LanguageManager.Instance.GetTextValue("Mode") + " " + LanguageManager.Instance.GetTextValue("Snow");
			
			SeasonRewardText.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonInfo"), "^GFFCD31FFFF6900FF150^ ");
			if (GameConstants.GameTotalStars < 50){
				SeasonLockInfo.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonLock"), "^GFFCD31FFFF6900FF50^ ");
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32 (170, 170, 170, 255);
			}
			else{
				SeasonLockInfo.text = " ";
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
			}
			
			Camera.main.backgroundColor = new Color32 (200, 217, 215, 255);
			RenderSettings.ambientSkyColor = new Color32 (255 , 255, 255, 255);
			RenderSettings.ambientIntensity = 1;
			RenderSettings.fog = false;
						
			CityMesh.NightModeLights.SetActive (false);
			CityMesh.Sun.gameObject.SetActive(false);
			
			foreach (tk2dSprite Line in CityMesh.CityLines)
				Line.color = new Color (Line.color.r, Line.color.g, Line.color.b, 255);
		}
		
		else if (WhichSeason == "Rain"){
			
			SeasonIndicator.localPosition = new Vector3 (-0.225f, -0.077f, -0.1f);
			
			LoadedSeasons[0].SetActive (true);
			// Sets the road as the rain particles' first collision plane, so drops stop at the
			// road surface.
			LoadedSeasons[0].GetComponent<ParticleSystem>().collision.SetPlane(0, CityMesh.Road.transform);
			LoadedSeasons[1].SetActive (false);
			
			CityMesh.SendMessage ("ChangeSeason", 4);
			
			CityMesh.Sun.gameObject.SetActive(false);
			
			SeasonName.text = LanguageManager.Instance.GetTextValue("Mode") + " " + LanguageManager.Instance.GetTextValue("Rain");
			SeasonRewardText.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonInfo"), "^GFFCD31FFFF6900FF100^ ");
			Camera.main.backgroundColor = new Color32 (147, 154, 176, 255);
			if (GameConstants.GameTotalStars < 12){
				SeasonLockInfo.text = string.Format(LanguageManager.Instance.GetTextValue("SeasonLock"), "^GFFCD31FFFF6900FF12^ ");
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32 (170, 170, 170, 255);
			}
			else{
				SeasonLockInfo.text = " ";
				BottomStripButtons[5].GetComponent<tk2dSprite>().color = new Color32(255, 255, 255, 255);
			}
			
			RenderSettings.ambientSkyColor = new Color32 (255 , 255, 255, 255);
			RenderSettings.ambientIntensity = 1;
			// Rain turns fog on without setting its colour or distances, so those stay as the last
			// season left them.
			RenderSettings.fog = true;
			
			CityMesh.NightModeLights.SetActive (false);
			
			foreach (tk2dSprite Line in CityMesh.CityLines)
				Line.color = new Color (Line.color.r, Line.color.g, Line.color.b, 255);
		}
		
		// same stuff happens everywhere at the end

		if (!DontBlink){
			// Fades back out from full black in 0.1 steps, then hides the fade sprite.
			for (i = 1; i > 0; i-= 0.1f){
				FadeScreen.color = new Color (0, 0, 0, i);
				yield return new WaitForSeconds (0.01f);
			}
			FadeScreen.gameObject.SetActive(false);
		}

		// Every season change after the first one fades.
		DontBlink = false;
	}
}
