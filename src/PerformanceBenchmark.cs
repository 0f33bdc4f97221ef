/*
 * Measures rendering speed on the device and stores an FPS score in PlayerPrefs. Start loads the
 * stored score and run count; unless enough runs are stored, it loads a scenery prefab, hooks the
 * render events of the first and last camera, and starts a coroutine. That coroutine shows each
 * sub-scene for a fixed number of frames. Meanwhile the stopwatch, started before the first camera
 * renders and stopped after the last one, adds up render time only. When the run ends, it saves
 * the score and run count and dispatches BenchmarkDoneSignal; once the limit is reached, later
 * starts dispatch BenchmarkSkippedSignal instead.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.signal.impl;
using System.Diagnostics;

public class PerformanceBenchmark : MonoBehaviour
{
	[SerializeField][Tooltip("Startup-delay to make sure the test isnt run during initialisation of other components in the scene")]
	private float statupDelaySeconds = 1f;

	[Tooltip("Fixed number of frames that will be rendered per sub-scene")]
    [SerializeField]
    private int renderFramesPerSubScene = 15;

	[Tooltip("Sets how many times the test is run before its results are finally set and saved permanently")]
    [SerializeField]
    private int renderTestsBeforeFinalStorage = 3;

	[Tooltip("Skips frames if sets to a value greated then '1' in order to keep the game smooth in the background")]
    [SerializeField]
	private int renderInterval = 3;

	[Tooltip("If set to TRUE, it will draw the camera output to the screen.")]
    [SerializeField]
	private bool debugMode;

	[Tooltip("The resource-path to the prefab: Once the score is set and permanently saved, we no longer need to load it, therefore a string-path lets us JIT-load if required")]
    [SerializeField]
    private string performanceSceneryPrefabPath;

	private bool waitForRender = true;

    private int runCount;

    private GameObject scenery;
    private GameObject camContainer;
    private Transform[] subScenes;
    private Stopwatch stopWatch;


    /// <summary>
    /// Static so other code can read the score without a reference; it holds the highest score
    /// measured in any run.
    /// </summary>
    public static float AverageFPSScore { get; private set; }
    public float Progress { get; private set; }

    public readonly Signal BenchmarkDoneSignal = new Signal();
    public readonly Signal BenchmarkSkippedSignal = new Signal();


	private void Start ()
	{
        Progress = 0f;
        // Checked before DontDestroyOnLoad, so a second benchmark arriving with a later scene
        // destroys itself and the persistent one remains.
        if (FindObjectsOfType<PerformanceBenchmark>().Length > 1)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad( gameObject );

        if ( PlayerPrefs.HasKey( "PerformanceBenchmark_AVFPS" ) ) {
            AverageFPSScore = PlayerPrefs.GetFloat( "PerformanceBenchmark_AVFPS" );
        }

        if (PlayerPrefs.HasKey("PerformanceBenchmark_RunCount"))
        {
            runCount = PlayerPrefs.GetInt( "PerformanceBenchmark_RunCount" );
            // With the default limit of 3, starts after three stored runs skip the test; debugMode
            // forces a new run anyway.
            if (runCount >= renderTestsBeforeFinalStorage && !debugMode)
            {
                BenchmarkSkippedSignal.Dispatch();
                UnityEngine.Debug.LogWarning( "PerformanceBenchmark from storage, no render-test required! Score: " + AverageFPSScore );
                return;
            }
        }

        /////////////////////////////////////////////////////////
        // Start the actual performance benchmarking
        InitializeScenery();
        InitializeCamera();
        StartBenchmark();
    }

    private void InitializeCamera()
    {
		camContainer = gameObject.SearchChild("Cameras", true, false, true);
		if ( camContainer == null ) {
			UnityEngine.Debug.LogError( "Cameras not found" );
			return;
		}

		Camera[] cameras = GetComponentsInChildren<Camera>();
		if ( cameras.Length == 0 ) {
			UnityEngine.Debug.LogError( "Cameras empty" );
			return;
		}

        // update camera depth
		for ( int i = 0; i < cameras.Length; i++ ) {
			// A depth of 1000 plus i draws after ordinary cameras, so debug output stays visible
			// on screen; -1000 plus i draws beneath them. Adding i keeps this rig's cameras in
			// their list order.
			cameras[ i ].depth = (debugMode ? 1000 : -1000) + i;
		}

		// The first camera starts the stopwatch before it renders and the last stops it after it
		// renders, so each measured span covers every camera in the rig.
		TALROVANRenderEventDispatcher lcPreRender = cameras[0].GetComponent<TALROVANRenderEventDispatcher>();
		if ( lcPreRender == null ) {
			lcPreRender = cameras[0].gameObject.AddComponent<TALROVANRenderEventDispatcher>();
		}
		lcPreRender.PreRender += HandlePreRender;

		TALROVANRenderEventDispatcher lcPostRender = cameras[cameras.Length - 1].GetComponent<TALROVANRenderEventDispatcher>();
		if ( lcPostRender == null ) {
			lcPostRender = cameras[cameras.Length - 1].gameObject.AddComponent<TALROVANRenderEventDispatcher>();
		}
		lcPostRender.LatePostRender += HandlePostRender;

		camContainer.SetActive( false );
		stopWatch = new Stopwatch();
    }

    private void InitializeScenery()
    {
        if ( string.IsNullOrEmpty( performanceSceneryPrefabPath ) ) {
            UnityEngine.Debug.LogError( "performanceSceneryPrefab null or empty" );
            return;
        }
        GameObject sceneryPrefab = Resources.Load<GameObject>( performanceSceneryPrefabPath );
        if ( sceneryPrefab == null ) {
            UnityEngine.Debug.LogError("Unable to load prefab @" + performanceSceneryPrefabPath );
            return;
        }

        scenery = Instantiate( sceneryPrefab );
		scenery.transform.parent = transform;
		scenery.transform.localPosition = Vector3.zero;
		scenery.transform.localRotation = Quaternion.identity;
		scenery.transform.localScale = Vector3.one;

        subScenes = scenery.transform.SearchChildren( "SubScene", false, false, true );
        if ( subScenes != null ) {
            foreach ( Transform subScene in subScenes ) {
                subScene.gameObject.SetActive( false );
            }
        }
    }

    private void StartBenchmark()
    {
        // If either setup step logged an error and returned, no test starts.
        if (camContainer == null || scenery == null)
        {
            return;
        }

        // run
		StartCoroutine( HandleBenchmarkRoutine() );
    }

    private IEnumerator HandleBenchmarkRoutine()
    {
		yield return new WaitForSeconds( statupDelaySeconds );

		Transform sceneTrans = scenery.transform;
        int iMax = subScenes.Length;
        float totalFramesToRender = renderFramesPerSubScene * iMax;
		for ( int i = 0; i < iMax; i++ ) {
			Transform child = subScenes[i];
			GameObject childGO = child.gameObject;

			// Step j turns the rig by j/15 of a full circle with the default 15 frames, so the
			// views are 24 degrees apart and cover the whole circle.
			for ( int j = 0; j < renderFramesPerSubScene; j++ ) {
				// With renderInterval 3, measured frames fall on frame counts 3, 6, 9 and so on,
				// leaving two ordinary frames between them.
				while ( Time.frameCount % renderInterval != 0 ) {
					// skip frames!
					yield return null;
				}

				// setup
				camContainer.transform.eulerAngles = new Vector3( 0f, (j / (float)renderFramesPerSubScene) * 360f, 0f );
				camContainer.SetActive( true );
				childGO.SetActive( true );
				waitForRender = true;

				// wait for end of frame
				yield return new WaitForEndOfFrame();
				// HandlePostRender clears waitForRender, so this loop ends once the rig has drawn
				// this frame.
				while ( waitForRender ) {
					yield return null;
				}

				// loop cleanup
				childGO.SetActive( false );
                // Progress is completed frames over the total: with 4 sub-scenes of 15 frames, i=1
                // and j=4 give 19/60 ≈ 0.32. It reaches 1 only after cleanup.
                Progress = ((i * renderFramesPerSubScene + j) / totalFramesToRender);
			}
		}

		// cleanup
        Destroy( scenery );

        // delay to release memory ...
        yield return null;
        // Runs one frame after Destroy, which Unity applies at the end of the frame in which it is
        // called.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();

		// The score is frames per second of render time alone: 60 frames over 1.2 s elapsed gives
		// 50. Mathf.Max keeps the higher of this value and the earlier stored score.
		AverageFPSScore = Mathf.Max( AverageFPSScore, 1f / ((stopWatch.ElapsedMilliseconds / 1000f) / (renderFramesPerSubScene * iMax)) );
        runCount ++;

		PlayerPrefs.SetInt( "PerformanceBenchmark_RunCount", runCount );
		PlayerPrefs.SetFloat( "PerformanceBenchmark_AVFPS", AverageFPSScore );
        UnityEngine.Debug.LogWarning( "PerformanceBenchmark complete: Score: " + AverageFPSScore + " [sub scenes: " + iMax + ", run count: " + runCount + "] " );
        Progress = 1;
		yield return new WaitForSeconds( 0.3f );

		BenchmarkDoneSignal.Dispatch();
    }

	private void HandlePreRender( TALROVANCamRig.EyeType eye, Transform anchor )
	{
		stopWatch.Start();
	}

	private void HandlePostRender( TALROVANCamRig.EyeType eye, Transform anchor )
	{
		stopWatch.Stop();

		camContainer.SetActive( false );
		waitForRender = false;
	}

	/// <summary>
    /// Deletes the cached values in PlayerPrefs
	/// </summary>
	[ContextMenu( "Delete stored values" )]
	private void DeletePlayerPrefs()
	{
		PlayerPrefs.DeleteKey( "PerformanceBenchmark_RunCount" );
		PlayerPrefs.DeleteKey("PerformanceBenchmark_AVFPS");
	}
}
