/*
 * Builds the game world once. LoadWorld starts LoadWorldCoroutine, which waits two frames,
 * instantiates and renames each assigned prefab, scans the A* graph, gives the camera its bounding
 * box and then calls the caller's callback. The IsInited flag makes every later LoadWorld call do
 * nothing, so only the first caller's callback is ever run. Scene lookups depend on the names
 * given to the instances.
 */
using System;
using UnityEngine;
using System.Collections;

public class WorldLoader : MonoBehaviour
{
    private bool	    IsInited = false;
	private IEnumerator SecondLoadWorld = null;
	private Action      CallBack = null;
	
	private ResourceRequest WorldLoadRequest = null;
	private ResourceRequest WorldOverlayRequest=null;
	private ResourceRequest InteractEffectRequest=null;
    private ResourceRequest MovePlaneRequest = null;
	private ResourceRequest AIRequest = null;

	//Unity GameObject to instantiate
	public GameObject GridNAStar;
	public GameObject Route;
	public GameObject CharacterPool;
	public GameObject AIPool;
	public GameObject InteractPool;
	public GameObject WorldOverlayPool;
    public GameObject MovePlanePool;
	public GameObject Environment;
	public GameObject AudioController;
	public GameObject CameraController;
	public GameObject DevManager;
	public GameObject Vegetation;
	public GameObject FingerGestures;

	void Start()
    {
	}
	
	public void LoadWorld(Action callBack)
    {
		if (!IsInited)
        {
			CallBack = callBack;
			// The enumerator is kept so the coroutine can stop itself by reference at its end.
			SecondLoadWorld = LoadWorldCoroutine();
			StartCoroutine(SecondLoadWorld);
			IsInited = true;
		}
	}

	public IEnumerator LoadWorldCoroutine()
    {
		// Each yield of null resumes on the next frame, so instantiation starts two frames after
		// LoadWorld.
		yield return null;

		yield return null;
		if (Debug.isDebugBuild)
        {
			//先把需要的物件加入
			GameObject DevManagerPrefab = (GameObject)Instantiate(DevManager);
			DevManagerPrefab.name = "DevManager";
		}
		
		GameObject FingerGesturesPrefab = (GameObject)Instantiate(FingerGestures);
		FingerGesturesPrefab.name = "FingerGestures";
		
		GameObject CameraControllerPrefab = (GameObject)Instantiate(CameraController);
		CameraControllerPrefab.name = "CameraController";
		
		GameObject GridNAStarPrefab = (GameObject)Instantiate(GridNAStar);
		// The instance is named World because the camera bound lookup below finds its child by the
		// path World/CameraMotionBound.
		GridNAStarPrefab.name = "World";
		
		GameObject RoutePrefab = (GameObject)Instantiate(Route);
		RoutePrefab.name = "Routes";
		
		GameObject VegetationPrefab = (GameObject)Instantiate(Vegetation);
		VegetationPrefab.name = "Vegetation";
		
		GameObject AudioControllerPrefab = (GameObject)Instantiate(AudioController);
		AudioControllerPrefab.name = "AudioController";

		GameObject CharacterPoolPrefab = (GameObject)Instantiate(CharacterPool);
		CharacterPoolPrefab.name = "SpawnPool (Character)";
		
		GameObject AIPoolPrefab = (GameObject) Instantiate(AIPool);
		AIPoolPrefab.name = "SpawnPool (AI)";

		GameObject InteractPoolPrefab = (GameObject)Instantiate(InteractPool);
		InteractPoolPrefab.name = "SpawnPool (InteractEffect)";

		GameObject WorldOverlayPoolPrefab = (GameObject)Instantiate(WorldOverlayPool);
		WorldOverlayPoolPrefab.name = "SpawnPool (WorldOverlay)";

		GameObject MovePlanePoolPrefab = (GameObject)Instantiate(MovePlanePool);
		MovePlanePoolPrefab.name = "SpawnPool (MovePlane)";

		GameObject EnvironmentPrefab = (GameObject)Instantiate(Environment);
		EnvironmentPrefab.name = "Environment";

		// This runs after every instance is placed, so the graph scan sees the spawned world.
		AstarPath.active.Scan();

		//介面應該有 Cache 這個物件了，確保一下
		GameObject cameraMotionBound = GameObject.Find("World/CameraMotionBound");
        // Find returns null when no such child exists, and the GetComponent call then throws, so
        // the callback below is not reached.
        EvdaFen.Simulation.CameraController.Instance.MoveArea = cameraMotionBound.GetComponent<BoxCollider>();

		if (CallBack != null)
        {
			CallBack();
			// The field is cleared after the call so the callback runs at most once.
			CallBack = null;
		}

		StopCoroutine(SecondLoadWorld);

		yield return null;
	}

	public bool WorldDone
    {
		get;
		set;
	}
	
	public bool IslandDone
    {
		get;
		set;
	}
}
