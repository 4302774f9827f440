/*
 * Drives one run of an endless stair-climbing game: it owns the game state, builds the staircase
 * ahead of the player, and hands out pooled stairs, obstacles, items, floating texts and particle
 * effects. PrepareGame measures the first stair and lays out a run of empty stairs followed by
 * populated ones. Each later CreateNextStair call places one more stair at nextStairPos, a shared
 * cursor moved on by one stair depth and one stair height per stair. Every pool is a list scanned
 * for an inactive object, so an object goes back to its pool when it or its parent is deactivated.
 * PlayingGame, Revive and GameOver change GameState, and the per-frame coroutines that PlayingGame
 * starts end once the state leaves Playing. Mystery box events run as coroutines that sort their
 * targets by distance and act on them one after another, and a flag keeps HandleMysteryBoxEvents
 * from starting another event while one is running.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using BeltezaGames;
using UnityEngine.SceneManagement;

/// <summary>
/// Other scripts reach this component through the static Instance property and call its Create
/// methods to spawn pooled objects.
/// </summary>
public class GameManager : MonoBehaviour
{
    /* START GAMEPLAY CONFIGURATION */
    /// <summary>
    /// Game state changed	-> to run function
    /// </summary>
    public static event System.Action<GameState> GameStateChanged = delegate { };

    /// <summary>
    /// Time to wait before revive
    /// </summary>
    [Header("Gameplay Config")][SerializeField] private float reviveWaitTime = 4f;

    /// <summary>
    /// Stair number will fill cleaning by player after revived
    /// </summary>
    [SerializeField] private int lifesAfterRevived = 1;

    /// <summary>
    /// Number of empty stairs at the beginning
    /// </summary>
    [SerializeField] private int firstEmptyStairs = 5;

    /// <summary>
    /// Number of stairs are filled with feature, created before a random position
    /// </summary>
    [SerializeField] private int firstNormalStairs = 10;

    /// <summary>
    /// Minimum number of obstacles on a stair
    /// </summary>
    [SerializeField] private int minObstacleNumber = 1;

    /// <summary>
    /// Maximum number of obstacles on a stair
    /// </summary>
    [SerializeField] private int maxObstacleNumber = 3;

    /// <summary>
    /// Score to increase the number of obstacles on a stair
    /// </summary>
    [SerializeField] private int scoreToIncreaseObstacle = 150;

    /// <summary>
    /// Time to fade a stair
    /// </summary>
    [SerializeField] private float stairFadingTime = 1f;

    /// <summary>
    /// Scale factor of fading stair
    /// </summary>
    [SerializeField] private float stairScaleUpFactor = 3f;

    /// <summary>
    /// Moving speed of text mesh "Perfect"
    /// </summary>
    [SerializeField] private float textMeshMovingUpSpeed = 7f;

    /// <summary>
    /// Moving speed when variable items are moved by the game
    /// </summary>
    [SerializeField] private float itemMovingSpeed = 7f;

    /// <summary>
    /// Time to lerp currentWaterColor to targetWaterColor in Coroutine "ChangingWaterColor"
    /// </summary>
    [SerializeField] private float waterColorLerpTime = 20f;
    /* END GAMEPLAY CONFIGURATION */

    /* START GAMEPLAY REFERENCES */
    [Header("Gameplay References")]
    [SerializeField] private Material waterMaterial;
    /// <summary>
    /// Palette that ChangingWaterColor picks from at random. Each pick differs from the one before
    /// it.
    /// </summary>
    [SerializeField] private Color[] waterColors;

    /// <summary>
    /// Each explode prefab below feeds its own pool list. Each of these particle objects goes back
    /// to its pool when PlayParticle deactivates it.
    /// </summary>
    [SerializeField] private ParticleSystem coinExplodePrefab;
    [SerializeField] private ParticleSystem mysteryBoxExplodePrefab;
    [SerializeField] private ParticleSystem bonusScoreExplodePrefab;
    [SerializeField] private ParticleSystem heartExplodePrefab;
    [SerializeField] private ParticleSystem magnetExplodePrefab;
    [SerializeField] private ParticleSystem cubeExplodePrefab;

    /// <summary>
    /// The only stair placed in the scene, not taken from a pool. Its renderer bounds set
    /// StairSize, and its position is where stair placement starts.
    /// </summary>
    [SerializeField] private Transform firstStair;
    /// <summary>
    /// Prefab for pooled stairs. PrepareGame writes the selected character's mesh and material onto
    /// it, so only stairs instantiated afterwards use that look.
    /// </summary>
    [SerializeField] private GameObject stairPrefab;
    /// <summary>
    /// Prefab for the pooled copies that CreateFadingStair spawns.
    /// </summary>
    [SerializeField] private GameObject fadingStairPrefab;

    /// <summary>
    /// Item prefabs, one pool each. The Create methods below parent the items under a stair.
    /// </summary>
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private GameObject mysteryBoxPrefab;
    [SerializeField] private GameObject bonusScorePrefab;
    [SerializeField] private GameObject heartPrefab;
    [SerializeField] private GameObject magnetPrefab;

    /// <summary>
    /// Entries are tried in array order in CreateNextStair. Only entries whose scoreToCreate the
    /// current score has reached take part.
    /// </summary>
    [SerializeField] private ItemData[] itemData;
    /// <summary>
    /// One of these prefabs is picked at random, but only when the obstacle pool has to grow. A
    /// reused obstacle keeps the shape it was created with.
    /// </summary>
    [SerializeField] private GameObject[] obstaclePrefabs;
    [SerializeField] private GameObject textMeshPrefab;
    /// <summary>
    /// Tried in array order by HandleMysteryBoxEvents. The first entry that wins its frequency roll
    /// decides the event.
    /// </summary>
    [SerializeField] private EventData[] mysteryBoxEventData;
    /// <summary>
    /// Score bands for moving stairs. CreateNextStair uses only the first band whose
    /// [minScoreToCreate, maxScoreToCreate) range holds the score.
    /// </summary>
    [SerializeField] private MovingStairData[] movingStairData;
    /* END GAMEPLAY REFERENCES */

    private GameState gameState = GameState.GameOver;

    /// <summary>
    /// Game state
    /// </summary>
    public GameState GameState
    {
        // The backing field starts as GameOver, so the first PrepareGame call counts as a change
        // and raises the event.
        get => gameState;
        // The setter is private, so the state changes only through the public PrepareGame,
        // PlayingGame, Revive and GameOver calls and SetContinueGame.
        private set
        {
            // Setting the value the state already has does nothing, which keeps listeners from
            // hearing the same state twice.
            if (value != gameState)
            {
                gameState = value;
                // The event is created with an empty delegate, so it can be raised even when no
                // one has subscribed.
                GameStateChanged(gameState);
            }
        }
    }

    /// <summary>
    /// To be RESTART.
    /// </summary>
    public static bool isRestart = false;

    /// <summary>
    /// Pools. Each object is created inactive and handed out while inactive. Because
    /// activeInHierarchy is checked, an item or obstacle whose parent stair has been deactivated
    /// counts as free even if it is itself still active.
    /// </summary>
    private List<ParticleSystem> listCoinExplode = new List<ParticleSystem>();
    private List<ParticleSystem> listMysteryBoxExplode = new List<ParticleSystem>();
    private List<ParticleSystem> listBonusScoreExplode = new List<ParticleSystem>();
    private List<ParticleSystem> listHeartExplode = new List<ParticleSystem>();
    private List<ParticleSystem> listMagnetExplode = new List<ParticleSystem>();
    private List<ParticleSystem> listCubeExplode = new List<ParticleSystem>();
    private List<FadingStairController> listFadingStairControl = new List<FadingStairController>();
    private List<StairController> listStairControl = new List<StairController>();
    private List<ItemController> listCoinControl = new List<ItemController>();
    private List<ItemController> listBonusScoreControl = new List<ItemController>();
    private List<ItemController> listMysteryBoxControl = new List<ItemController>();
    private List<ItemController> listHeartControl = new List<ItemController>();
    private List<ItemController> listMagnetControl = new List<ItemController>();
    private List<ObstacleController> listObstacleControl = new List<ObstacleController>();
    private List<TextMeshController> textMeshControl = new List<TextMeshController>();

    /// <summary>
    /// Size of a stair
    /// </summary>
    public Vector3 StairSize { get; private set; }
    /// <summary>
    /// Copied from the serialized field in PrepareGame. The value is exposed read-only for other
    /// scripts.
    /// </summary>
    public float ReviveWaitTime { get; private set; }
    public float StairFadingTime { get; private set; }
    /// <summary>
    /// Copied from lifesAfterRevived in PrepareGame, so each new preparation resets it.
    /// </summary>
    public int LifesAfterRevived { get; private set; }
    /// <summary>
    /// Set by SetContinueGame and cleared by PrepareGame. It tells whether the current run has
    /// already used a revive.
    /// </summary>
    public bool IsRevived { get; private set; }
    /// <summary>
    /// The upper bound on obstacles per generated stair. It starts at minObstacleNumber and is
    /// raised by IncreaseObstacleNumber as the score grows.
    /// </summary>
    private int obstacleNumber;
    /// <summary>
    /// True while a mystery box coroutine is running. HandleMysteryBoxEvents checks it and ignores
    /// new boxes until the coroutine resets it.
    /// </summary>
    private bool isHandleMysteryBoxEvent;

    /// <summary>
    /// Instance of GameManager
    /// </summary>
    public static GameManager Instance { get; private set; }

    /// <summary>
    /// Keeps one instance and lets the newest one win. An existing manager's GameObject is
    /// destroyed first.
    /// </summary>
    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            // DestroyImmediate runs the old object's OnDestroy right away. Instance still points
            // at the old object then, so OnDestroy clears it, and the next line sets the newest
            // manager.
            DestroyImmediate(Instance.gameObject);
            Instance = this;
        }
    }

    /// <summary>
    /// Clears Instance only if it still points here, so destroying a manager that was already
    /// replaced does not clear the newer one.
    /// </summary>
    private void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Where the next stair goes. Each placement moves it forward by StairSize.z and up by
    /// StairSize.y. For example, a stair at (0, 0, 0) with size (2, 0.5, 2) moves it to (0, 0.5,
    /// 2).
    /// </summary>
    private Vector3 nextStairPos = Vector3.zero;
    private void Start()
    {
        // Caps rendering at 60 frames per second. The per-frame coroutines below step once per
        // rendered frame.
        Application.targetFrameRate = 60;
        PrepareGame();
    }

    /// <summary>
    /// Prepare the game
    /// </summary>
    public void PrepareGame()
    {
        // The property setter raises GameStateChanged only when the value differs from the current
        // state, so re-entering Prepare while already in Prepare notifies no one.
        GameState = GameState.Prepare;
        // The score is reset before any stairs are built, because CreateNextStair reads the score
        // to choose items, obstacle counts and moving stairs.
        ServicesManager.Instance.ScoreManager.Reset();

        // Renderer bounds are a world-space box, so StairSize includes the first stair's scale and
        // rotation.
        StairSize = firstStair.GetComponent<Renderer>().bounds.size;
        // The first pooled stair goes one step forward and one step up from the first stair.
        nextStairPos = firstStair.position + Vector3.forward * StairSize.z + Vector3.up * StairSize.y;

        ReviveWaitTime = reviveWaitTime;
        StairFadingTime = stairFadingTime;
        // Obstacles start at the minimum again; IncreaseObstacleNumber only raises the count while
        // the game is Playing.
        obstacleNumber = minObstacleNumber;
        LifesAfterRevived = lifesAfterRevived;
        IsRevived = false;

        // Init selected character to stair prefab (object pooling) & stair first
        CharacterInfo selectedCharacterInfo = ServicesManager.Instance.CharacterManager.characters[ServicesManager.Instance.CharacterManager.SelectedIndex].GetComponent<CharacterInfo>();
        stairPrefab.GetComponent<MeshFilter>().mesh = selectedCharacterInfo.stairMesh;
        stairPrefab.GetComponent<MeshRenderer>().material = selectedCharacterInfo.material;
        firstStair.GetComponent<MeshFilter>().mesh = selectedCharacterInfo.stairMesh;
        firstStair.GetComponent<MeshRenderer>().material = selectedCharacterInfo.material;

        // Create empty stairs
        for (int i = 0; i < firstEmptyStairs; i++)
        {
            // Places stairs the same way CreateNextStair does, but with zero obstacles and no
            // random item or movement roll, which gives a clear stretch at the start.
            StairController control = GetStairControl();
            control.gameObject.SetActive(true);
            control.transform.position = nextStairPos;
            nextStairPos = control.transform.position + Vector3.forward * StairSize.z + Vector3.up * StairSize.y;
            // The item type argument here is fixed to Bonus_Score and takes no part in any random
            // roll.
            control.CreateObjects(0, false, ItemType.Bonus_Score);
        }

        // Create normal stairs
        for (int i = 0; i < firstNormalStairs; i++)
        {
            // Populated stairs follow the empty ones. While preparing, the score has just been
            // reset, so only score-zero item entries and moving-stair bands apply.
            CreateNextStair();
        }


        // isRestart is static, so it keeps its value across scene loads. After GameOver sets it,
        // the next prepared scene goes straight to Playing instead of waiting in Prepare.
        if (isRestart)
        {
            PlayingGame();
        }
    }

    /// <summary>
    /// Playing the game
    /// </summary>
    public void PlayingGame()
    {
        // Both coroutines started below loop only while the state is Playing, so they must be
        // started after this assignment or they exit at once.
        GameState = GameState.Playing;
        StartBackgroundMusic(0.5f);
        // These coroutines are started again each time play resumes, for example through
        // SetContinueGame. The earlier ones stop on their own when the state leaves Playing.
        StartCoroutine(IncreaseObstacleNumber());
        StartCoroutine(ChangingWaterColor());
    }

    /// <summary>
    /// Revive
    /// </summary>
    public void Revive()
    {
        // Revive only changes the state and stops the music. The actual continue happens later,
        // through SetContinueGame.
        GameState = GameState.Revive;
        StopBackgroundMusic(0.5f);
    }

    /// <summary>
    /// Game over
    /// </summary>
    public void GameOver()
    {
        GameState = GameState.GameOver;
        StopBackgroundMusic(0.5f);
        Debug.Log("GameOver");
        // Marks the next PrepareGame, for example after a scene reload, to start playing right
        // away.
        isRestart = true;
    }

    /// <summary>
    /// Waits delay seconds before loading the scene. WaitForSeconds uses scaled time, so a time
    /// scale of zero would hold the load back.
    /// </summary>
    public void LoadScene(string sceneName, float delay)
    {
        StartCoroutine(LoadingScene(sceneName, delay));
    }
    IEnumerator LoadingScene(string sceneName, float delay)
    {
        yield return new WaitForSeconds(delay);
        SceneManager.LoadScene(sceneName);
    }

    /// <summary>
    /// The music starts after the delay and only if the sound manager has a background clip
    /// assigned. The true argument is passed as the play flag.
    /// </summary>
    private void StartBackgroundMusic(float delay)
    {
        StartCoroutine(PlayBackgroundMusic(delay));
    }
    IEnumerator PlayBackgroundMusic(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (ServicesManager.Instance.SoundManager.background != null)
        {
            ServicesManager.Instance.SoundManager.PlayMusic(ServicesManager.Instance.SoundManager.background, true);
        }
    }
    /// <summary>
    /// Uses the same delay as starting, so a stop requested right after a start still runs after
    /// it.
    /// </summary>
    private void StopBackgroundMusic(float delay)
    {
        StartCoroutine(PauseBackgroundMusic(delay));
    }
    IEnumerator PauseBackgroundMusic(float delay)
    {
        yield return new WaitForSeconds(delay);
        if (ServicesManager.Instance.SoundManager.background != null)
        {
            ServicesManager.Instance.SoundManager.StopMusic();
        }
    }

    /// <summary>
    /// Scans the pool for the first inactive stair and instantiates a new one only if none is free.
    /// Either way, the stair comes back inactive and the caller activates and places it.
    /// </summary>
    private StairController GetStairControl()
    {
        foreach (StairController stairControl in listStairControl)
        {
            if (!stairControl.gameObject.activeInHierarchy)
            {
                return stairControl;
            }
        }
        StairController newStairControl = Instantiate(stairPrefab, Vector3.zero, Quaternion.identity).GetComponent<StairController>();
        newStairControl.gameObject.SetActive(false);
        listStairControl.Add(newStairControl);
        return newStairControl;
    }

    /// <summary>
    /// Works like GetStairControl. When the pool grows, the new obstacle's prefab is chosen at
    /// random from obstaclePrefabs.
    /// </summary>
    private ObstacleController GetObstacleControl()
    {
        foreach (ObstacleController obstacleControl in listObstacleControl)
        {
            if (!obstacleControl.gameObject.activeInHierarchy)
            {
                return obstacleControl;
            }
        }
        int index = Random.Range(0, obstaclePrefabs.Length);
        ObstacleController newObstacleControl = Instantiate(obstaclePrefabs[index], Vector3.zero, Quaternion.identity).GetComponent<ObstacleController>();
        newObstacleControl.gameObject.SetActive(false);
        listObstacleControl.Add(newObstacleControl);
        return newObstacleControl;
    }

    /// <summary>
    /// The item getters below all work the same way: reuse the first free item of their kind, or
    /// instantiate its prefab inactive and add it to the pool.
    /// </summary>
    private ItemController GetCoinControl()
    {
        foreach (ItemController coinControl in listCoinControl)
        {
            if (!coinControl.gameObject.activeInHierarchy)
            {
                return coinControl;
            }
        }
        ItemController newCoinControl = Instantiate(coinPrefab, Vector3.zero, Quaternion.identity).GetComponent<ItemController>();
        newCoinControl.gameObject.SetActive(false);
        listCoinControl.Add(newCoinControl);
        return newCoinControl;
    }
    private ItemController GetBonusScoreControl()
    {
        foreach (ItemController bonusScoreControl in listBonusScoreControl)
        {
            if (!bonusScoreControl.gameObject.activeInHierarchy)
            {
                return bonusScoreControl;
            }
        }
        ItemController newBonusScoreControl = Instantiate(bonusScorePrefab, Vector3.zero, Quaternion.identity).GetComponent<ItemController>();
        newBonusScoreControl.gameObject.SetActive(false);
        listBonusScoreControl.Add(newBonusScoreControl);
        return newBonusScoreControl;
    }
    private ItemController GetHeartControl()
    {
        foreach (ItemController heartControl in listHeartControl)
        {
            if (!heartControl.gameObject.activeInHierarchy)
            {
                return heartControl;
            }
        }
        ItemController newHeartControl = Instantiate(heartPrefab, Vector3.zero, Quaternion.identity).GetComponent<ItemController>();
        newHeartControl.gameObject.SetActive(false);
        listHeartControl.Add(newHeartControl);
        return newHeartControl;
    }
    private ItemController GetMagnetControl()
    {
        foreach (ItemController magnetControl in listMagnetControl)
        {
            if (!magnetControl.gameObject.activeInHierarchy)
            {
                return magnetControl;
            }
        }
        ItemController newMagnetControl = Instantiate(magnetPrefab, Vector3.zero, Quaternion.identity).GetComponent<ItemController>();
        newMagnetControl.gameObject.SetActive(false);
        listMagnetControl.Add(newMagnetControl);
        return newMagnetControl;
    }
    private ItemController GetMysteryBoxControl()
    {
        foreach (ItemController mysteryControl in listMysteryBoxControl)
        {
            if (!mysteryControl.gameObject.activeInHierarchy)
            {
                return mysteryControl;
            }
        }
        ItemController newMysteryControl = Instantiate(mysteryBoxPrefab, Vector3.zero, Quaternion.identity).GetComponent<ItemController>();
        newMysteryControl.gameObject.SetActive(false);
        listMysteryBoxControl.Add(newMysteryControl);
        return newMysteryControl;
    }

    /// <summary>
    /// Text meshes come back inactive. CreateTextMesh activates one before positioning it.
    /// </summary>
    private TextMeshController GetTextMeshControl()
    {
        foreach (TextMeshController textMesh in textMeshControl)
        {
            if (!textMesh.gameObject.activeInHierarchy)
            {
                return textMesh;
            }
        }
        TextMeshController newText = Instantiate(textMeshPrefab, Vector3.zero, Quaternion.identity).GetComponent<TextMeshController>();
        newText.gameObject.SetActive(false);
        textMeshControl.Add(newText);
        return newText;
    }
    private FadingStairController GetFadingStairControl()
    {
        foreach (FadingStairController fadingStair in listFadingStairControl)
        {
            if (!fadingStair.gameObject.activeInHierarchy)
            {
                return fadingStair;
            }
        }
        FadingStairController newFadingStair = Instantiate(fadingStairPrefab, Vector3.zero, Quaternion.identity).GetComponent<FadingStairController>();
        newFadingStair.gameObject.SetActive(false);
        listFadingStairControl.Add(newFadingStair);
        return newFadingStair;
    }

    /// <summary>
    /// The particle getters below all follow one pattern. A particle counts as free once
    /// PlayParticle has deactivated its GameObject.
    /// </summary>
    private ParticleSystem GetCoinExplode()
    {
        foreach (ParticleSystem particle in listCoinExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        // Instantiate on a ParticleSystem prefab already returns the ParticleSystem component.
        // GetComponent fetches the same component again.
        ParticleSystem newParticle = Instantiate(coinExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listCoinExplode.Add(newParticle);
        return newParticle;
    }

    private ParticleSystem GetMysteryExplode()
    {
        foreach (ParticleSystem particle in listMysteryBoxExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        ParticleSystem newParticle = Instantiate(mysteryBoxExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listMysteryBoxExplode.Add(newParticle);
        return newParticle;
    }

    private ParticleSystem GetBonusScoreExplode()
    {
        foreach (ParticleSystem particle in listBonusScoreExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        ParticleSystem newParticle = Instantiate(bonusScoreExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listBonusScoreExplode.Add(newParticle);
        return newParticle;
    }

    private ParticleSystem GetHeartExplode()
    {
        foreach (ParticleSystem particle in listHeartExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        ParticleSystem newParticle = Instantiate(heartExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listHeartExplode.Add(newParticle);
        return newParticle;
    }

    private ParticleSystem GetMagnetExplode()
    {
        foreach (ParticleSystem particle in listMagnetExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        ParticleSystem newParticle = Instantiate(magnetExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listMagnetExplode.Add(newParticle);
        return newParticle;
    }

    private ParticleSystem GetCubeExplode()
    {
        foreach (ParticleSystem particle in listCubeExplode)
        {
            if (!particle.gameObject.activeInHierarchy)
            {
                return particle;
            }
        }
        ParticleSystem newParticle = Instantiate(cubeExplodePrefab, Vector3.zero, Quaternion.identity).GetComponent<ParticleSystem>();
        newParticle.gameObject.SetActive(false);
        listCubeExplode.Add(newParticle);
        return newParticle;
    }

    /// <summary>
    /// Recomputes the obstacle cap every frame from the score. With min 1, a step of 150 and score
    /// 320, integer division gives 1 + 2 = 3, which is then held to maxObstacleNumber.
    /// </summary>
    private IEnumerator IncreaseObstacleNumber()
    {
        while (gameState == GameState.Playing)
        {
            obstacleNumber = minObstacleNumber + ServicesManager.Instance.ScoreManager.Score / scoreToIncreaseObstacle;
            if (obstacleNumber >= maxObstacleNumber) obstacleNumber = maxObstacleNumber;
            yield return null;
        }
    }

    /// <summary>
    /// Each cycle picks a colour index different from the previous one. Because previousIndex
    /// starts at 0, the first target is never waterColors[0]. This requires at least two colours.
    /// The state is checked on every frame of a fade, so a fade stops as soon as play stops.
    /// </summary>
    private IEnumerator ChangingWaterColor()
    {
        // The first colour is chosen with index 0 treated as the previous one.
        int previousIndex = 0;
        while (gameState == GameState.Playing)
        {
            int colorIndex = Random.Range(0, waterColors.Length);
            while (colorIndex == previousIndex)
            {
                colorIndex = Random.Range(0, waterColors.Length);
            }
            previousIndex = colorIndex;

            // The fade starts from whatever colour the material has right now, so a fade cut short
            // by leaving Playing resumes from that colour on the next run.
            Color currentWaterColor = waterMaterial.color;
            Color targetWaterColor = waterColors[colorIndex];
            float timer = 0f;
            while (timer < waterColorLerpTime && gameState == GameState.Playing)
            {
                timer += Time.deltaTime;
                // With waterColorLerpTime 20, after 5 seconds t is 0.25, a quarter of the way to
                // the target. Color.Lerp clamps t, so overshooting on the last frame stays at the
                // target.
                float t = timer / waterColorLerpTime;
                waterMaterial.color = Color.Lerp(currentWaterColor, targetWaterColor, t);
                yield return null;
            }
        }
    }

    /// <summary>
    /// Plays the effect, waits for the main module's start lifetime multiplier in seconds, then
    /// deactivates the object, which frees it for its pool.
    /// </summary>
    private IEnumerator PlayParticle(ParticleSystem par)
    {
        par.Play();
        yield return new WaitForSeconds(par.main.startLifetimeMultiplier);
        par.gameObject.SetActive(false);
    }

    /// <summary>
    /// Runs the destroy-all-obstacles event. It orders the active obstacles by world z from nearest
    /// to farthest, drops any that have scrolled below the bottom of the view, and then explodes
    /// them one every 0.05 seconds.
    /// </summary>
    private IEnumerator DestroyingAllObstacles()
    {
        isHandleMysteryBoxEvent = true;
        List<ObstacleController> listResult = new List<ObstacleController>();
        List<ObstacleController> activeObstacles = new List<ObstacleController>();
        foreach (ObstacleController obstacle in listObstacleControl)
            if (obstacle.gameObject.activeInHierarchy)
                activeObstacles.Add(obstacle);
        while (activeObstacles.Count > 0)
        {
            int index = 0;
            float minDistance = float.MaxValue;
            for (int i = 0; i < activeObstacles.Count; i++)
            {
                // A viewport y of -0.1 or less means the obstacle is already a tenth of the screen
                // height below the bottom edge, so it is dropped from the list.
                if (Camera.main.WorldToViewportPoint(activeObstacles[i].transform.position).y <= -0.1f)
                {
                    // The i-- keeps the loop on the same slot, so the element that moved into it
                    // after the removal is checked next.
                    activeObstacles.Remove(activeObstacles[i--]);
                    yield return null;
                }
                else if (activeObstacles[i].transform.position.z < minDistance)
                {
                    minDistance = activeObstacles[i].transform.position.z;
                    index = i;
                }
            }
            // Culling can empty the list partway through a pass. Without this break, the code
            // below would read index 0 of an empty list.
            if (activeObstacles.Count == 0) break;
            listResult.Add(activeObstacles[index]);
            activeObstacles.Remove(activeObstacles[index]);
            // One obstacle is chosen per frame, so the sort is spread over several frames instead
            // of one long frame.
            yield return null;
        }
        for (int i = 0; i < listResult.Count; i++)
        {
            listResult[i].Explode();
            yield return new WaitForSeconds(0.05f);
        }
        // The flag is cleared only after the last explosion, so no other mystery box event can
        // start during the staggered effect.
        isHandleMysteryBoxEvent = false;
    }

    /// <summary>
    /// Collects every active coin, nearest z first, skipping coins below the view. ExplodeCoin is
    /// called on each at 0.05-second intervals.
    /// </summary>
    private IEnumerator CollectingAllCoins()
    {
        isHandleMysteryBoxEvent = true;
        List<ItemController> listResult = new List<ItemController>();
        List<ItemController> activeCoins = new List<ItemController>();
        foreach (ItemController coin in listCoinControl)
            if (coin.gameObject.activeInHierarchy)
                activeCoins.Add(coin);
        while (activeCoins.Count > 0)
        {
            int index = 0;
            // The first coin in the list seeds the search, and the loop starts at 1 so it is not
            // compared with itself.
            float minDistance = activeCoins[index].transform.position.z;
            for (int i = 1; i < activeCoins.Count; i++)
            {
                if (Camera.main.WorldToViewportPoint(activeCoins[i].transform.position).y <= -0.1f)
                {
                    activeCoins.Remove(activeCoins[i]);
                    yield return null;
                }
                else if (activeCoins[i].transform.position.z < minDistance)
                {
                    minDistance = activeCoins[i].transform.position.z;
                    index = i;
                }
            }
            listResult.Add(activeCoins[index]);
            activeCoins.Remove(activeCoins[index]);
            yield return null;
        }
        for (int i = 0; i < listResult.Count; i++)
        {
            listResult[i].ExplodeCoin();
            yield return new WaitForSeconds(0.05f);
        }
        isHandleMysteryBoxEvent = false;
    }

    /// <summary>
    /// Gathers the active items of one kind that lie more than one stair depth ahead of the player,
    /// sorts them nearest first, and moves them all to a single randomly chosen spot on their
    /// stairs.
    /// </summary>
    private IEnumerator FixingPositionForItem(ItemType itemType)
    {
        isHandleMysteryBoxEvent = true;
        List<ItemController> listResult = new List<ItemController>();
        List<ItemController> activeItems = new List<ItemController>();
        switch (itemType)
        {
            case ItemType.Bonus_Score:
                foreach (ItemController bonusScore in listBonusScoreControl)
                    if (bonusScore.gameObject.activeInHierarchy)
                        activeItems.Add(bonusScore);
                break;
            case ItemType.Coin:
                foreach (ItemController coin in listCoinControl)
                    if (coin.gameObject.activeInHierarchy)
                        activeItems.Add(coin);
                break;
            // Any type other than Bonus_Score or Coin falls back to mystery boxes.
            // HandleMysteryBoxEvents passes only Coin or Bonus_Score.
            default:
                foreach (ItemController mysteryBox in listMysteryBoxControl)
                    if (mysteryBox.gameObject.activeInHierarchy)
                        activeItems.Add(mysteryBox);
                break;
        }
        while (activeItems.Count > 0)
        {
            int index = 0;
            float minDistance = activeItems[index].transform.position.z;
            for (int i = 1; i < activeItems.Count; i++)
            {
                // An item within one stair depth of the player's z is left where it is and dropped
                // from the list.
                if (activeItems[i].transform.position.z <= PlayerController.Instance.transform.position.z + StairSize.z)
                {
                    activeItems.Remove(activeItems[i]);
                    yield return null;
                }
                else if (activeItems[i].transform.position.z < minDistance)
                {
                    minDistance = activeItems[i].transform.position.z;
                    index = i;
                }
            }
            listResult.Add(activeItems[index]);
            activeItems.Remove(activeItems[index]);
            yield return null;
        }
        List<StairPosition> listPosName = new List<StairPosition>
        {
            StairPosition.CENTER,
            StairPosition.MIDDLE_RIGHT,
            StairPosition.MIDDLE_LEFT,
            StairPosition.CORNER_LEFT,
            StairPosition.CORNER_RIGHT
        };

        // The spot is rolled once for the whole event, so every moved item goes to the same named
        // spot on its own stair.
        int posNameIndex = Random.Range(0, listPosName.Count);
        for (int i = 0; i < listResult.Count; i++)
        {
            // The check runs again here, because items can be picked up or recycled during the
            // frames spent sorting and waiting.
            if (listResult[i].gameObject.activeInHierarchy)
            {
                listResult[i].MoveToPosition(itemMovingSpeed, listPosName[posNameIndex]);
                yield return new WaitForSeconds(0.03f);
            }
        }
        isHandleMysteryBoxEvent = false;
    }

    /// <summary>
    /// Sorts the active stairs more than one stair depth ahead of the player from nearest to
    /// farthest. It then tells each one to fill with coins, one every 0.03 seconds.
    /// </summary>
    private IEnumerator FillingCoins()
    {
        isHandleMysteryBoxEvent = true;
        List<StairController> listResult = new List<StairController>();
        List<StairController> activeStairs = new List<StairController>();
        foreach (StairController stair in listStairControl)
            if (stair.gameObject.activeInHierarchy)
                activeStairs.Add(stair);
        while (activeStairs.Count > 0)
        {
            int index = 0;
            float minDistance = activeStairs[index].transform.position.z;
            for (int i = 1; i < activeStairs.Count; i++)
            {
                if (activeStairs[i].transform.position.z <= PlayerController.Instance.transform.position.z + StairSize.z)
                {
                    activeStairs.Remove(activeStairs[i]);
                    yield return null;
                }
                else if (activeStairs[i].transform.position.z < minDistance)
                {
                    minDistance = activeStairs[i].transform.position.z;
                    index = i;
                }
            }
            listResult.Add(activeStairs[index]);
            activeStairs.Remove(activeStairs[index]);
            yield return null;
        }
        for (int i = 0; i < listResult.Count; i++)
        {
            listResult[i].FillCoins();
            yield return new WaitForSeconds(0.03f);
        }
        isHandleMysteryBoxEvent = false;
    }

    /// <summary>
    /// Works like FillingCoins, but leaves the next two stairs ahead of the player untouched
    /// instead of one, and fills the others with obstacles.
    /// </summary>
    private IEnumerator FillingObstacles()
    {
        isHandleMysteryBoxEvent = true;
        List<StairController> listResult = new List<StairController>();
        List<StairController> activeStairs = new List<StairController>();
        foreach (StairController stair in listStairControl)
            if (stair.gameObject.activeInHierarchy)
                activeStairs.Add(stair);
        while (activeStairs.Count > 0)
        {
            int index = 0;
            float minDistance = activeStairs[index].transform.position.z;
            for (int i = 1; i < activeStairs.Count; i++)
            {
                if (activeStairs[i].transform.position.z <= PlayerController.Instance.transform.position.z + StairSize.z * 2)
                {
                    activeStairs.Remove(activeStairs[i]);
                    yield return null;
                }
                else if (activeStairs[i].transform.position.z < minDistance)
                {
                    minDistance = activeStairs[i].transform.position.z;
                    index = i;
                }
            }
            listResult.Add(activeStairs[index]);
            activeStairs.Remove(activeStairs[index]);
            yield return null;
        }
        for (int i = 0; i < listResult.Count; i++)
        {
            listResult[i].FillObstacles();
            yield return new WaitForSeconds(0.03f);
        }
        isHandleMysteryBoxEvent = false;
    }

    /// <summary>
    /// Load screen shot image
    /// </summary>
    /// <returns></returns>
    public Texture LoadedScrenshot()
    {
        // Reads the screenshot file that the share manager points to. File.ReadAllBytes throws if
        // the file is missing, and nothing here catches that.
        byte[] fileData = File.ReadAllBytes(ServicesManager.Instance.ShareManager.ScreenshotFilePath);
        var tex = new Texture2D(Screen.width, Screen.height, TextureFormat.ARGB32, false);
        // LoadImage resizes the texture to the image's own size, so the screen-sized texture above
        // only sets its format.
        tex.LoadImage(fileData);
        return tex;
    }

    /// <summary>
    /// Set count player lifes
    /// </summary>
    public void SetContinueGame()
    {
        // Marking the revive before PlayingGame lets listeners of the Playing state change read
        // IsRevived as true.
        IsRevived = true;
        PlayingGame();
    }

    /// <summary>
    /// Create next stair
    /// </summary>
    public void CreateNextStair()
    {
        // Reuses or creates a stair, puts it at the cursor and moves the cursor on, exactly as the
        // empty stairs in PrepareGame are placed.
        StairController stairControl = GetStairControl();
        stairControl.gameObject.SetActive(true);
        stairControl.transform.position = nextStairPos;
        nextStairPos = stairControl.transform.position + Vector3.forward * StairSize.z + Vector3.up * StairSize.y;

        /* Get current item type */
        List<ItemData> listItemData = new List<ItemData>();
        // Only item types whose score threshold has been reached can appear.
        for (int i = 0; i < itemData.Length; i++)
            if (ServicesManager.Instance.ScoreManager.Score >= itemData[i].scoreToCreate)
                listItemData.Add(itemData[i]);

        ItemType currentItemType = ItemType.Bonus_Score;
        // Eligible entries are rolled in order and the first success wins. With frequencies 0.3
        // and 0.5, the first type appears 30% of the time, the second 0.7 × 0.5 = 35%, and
        // Bonus_Score takes the other 35%.
        for (int i = 0; i < listItemData.Count; i++)
        {
            if (Random.value <= listItemData[i].frequency)
            {
                currentItemType = listItemData[i].itemType;
                break;
            }
        }
        // The integer Random.Range excludes its upper bound, so the obstacle count runs from 0 to
        // obstacleNumber inclusive.
        stairControl.CreateObjects(Random.Range(0, obstacleNumber + 1), true, currentItemType);
        int score = ServicesManager.Instance.ScoreManager.Score;
        for (int i = 0; i < movingStairData.Length; i++)
        {
            if (score >= movingStairData[i].minScoreToCreate && score < movingStairData[i].maxScoreToCreate)
            {
                // The float Random.Range includes both ends. The lerp type is drawn at random from
                // the band's list, so that list needs at least one entry.
                float movingSpeed = Random.Range(movingStairData[i].minMovingSpeed, movingStairData[i].maxMovingSpeed);
                LerpType lerpType = movingStairData[i].lerpType[Random.Range(0, movingStairData[i].lerpType.Length)];
                stairControl.Move(movingStairData[i].frequency, movingStairData[i].limitLeft, movingStairData[i].limitRight, movingSpeed, lerpType);
                break;
            }
        }
    }

    /// <summary>
    /// Create obstacle at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateObstacle(Vector3 localPos, Transform parent)
    {
        // The obstacle is parented first so the local position below is taken relative to the
        // stair. It is always turned 45 degrees about the world up axis.
        Transform tempObstacle = GetObstacleControl().transform;
        tempObstacle.SetParent(parent);
        tempObstacle.gameObject.SetActive(true);
        tempObstacle.transform.localPosition = localPos;
        tempObstacle.transform.eulerAngles = Vector3.up * 45;
    }

    /// <summary>
    /// Create coin at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateCoin(Vector3 localPos, Transform parent)
    {
        // As with obstacles, setting the parent before the local position places the coin relative
        // to the stair it belongs to.
        Transform tempCoin = GetCoinControl().transform;
        tempCoin.SetParent(parent);
        tempCoin.gameObject.SetActive(true);
        tempCoin.transform.localPosition = localPos;
    }

    /// <summary>
    /// Create BonusScore at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateBonusScore(Vector3 localPos, Transform parent)
    {
        Transform tempBonusScore = GetBonusScoreControl().transform;
        tempBonusScore.SetParent(parent);
        tempBonusScore.gameObject.SetActive(true);
        tempBonusScore.transform.localPosition = localPos;
    }

    /// <summary>
    /// Create MysteryBox at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateMysteryBox(Vector3 localPos, Transform parent)
    {
        Transform tempMysteryBox = GetMysteryBoxControl().transform;
        tempMysteryBox.SetParent(parent);
        tempMysteryBox.gameObject.SetActive(true);
        tempMysteryBox.transform.localPosition = localPos;
    }

    /// <summary>
    /// Create heart at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateHeart(Vector3 localPos, Transform parent)
    {
        Transform tempHeart = GetHeartControl().transform;
        tempHeart.SetParent(parent);
        tempHeart.gameObject.SetActive(true);
        tempHeart.transform.localPosition = localPos;
    }

    /// <summary>
    /// Create magnet at localPosition with a parent
    /// </summary>
    /// <param name="localPos"></param>
    /// <param name="parent"></param>
    public void CreateMagnet(Vector3 localPos, Transform parent)
    {
        Transform tempMagnet = GetMagnetControl().transform;
        tempMagnet.SetParent(parent);
        tempMagnet.gameObject.SetActive(true);
        tempMagnet.transform.localPosition = localPos;
    }

    /// <summary>
    /// A textMesh moves straight up and displays "Perfect" at worldPosition
    /// </summary>
    public void CreateTextMesh(Vector3 worldPos, int bonusScore)
    {
        // The text comes from the pool and is placed in world space. SetScoreAndMoveUp receives
        // the bonus score and the upward speed set in the inspector.
        TextMeshController textMesh = GetTextMeshControl();
        textMesh.gameObject.SetActive(true);
        textMesh.transform.position = worldPos;
        textMesh.SetScoreAndMoveUp(bonusScore, textMeshMovingUpSpeed);
    }

    /// <summary>
    /// Create fading stair at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateFadingStair(Vector3 worldPos)
    {
        // The scale factor is passed here. StairFadingTime is read elsewhere through its property
        // rather than passed in.
        FadingStairController fadingStair = GetFadingStairControl();
        fadingStair.gameObject.SetActive(true);
        fadingStair.transform.position = worldPos;
        fadingStair.FadingGround(stairScaleUpFactor);
    }

    /// <summary>
    /// Create a effect that a coin explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateCoinExplodeEffect(Vector3 worldPos)
    {
        // Each explode effect below is taken from its pool, moved to the given point, and handed
        // to PlayParticle, which frees it once the particles have lived out their lifetime.
        ParticleSystem par = GetCoinExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Create a effect that a mystery box explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateMysteryBoxExplodeEffect(Vector3 worldPos)
    {
        ParticleSystem par = GetMysteryExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Create a effect that a bonus score explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateBonusScoreExplodeEffect(Vector3 worldPos)
    {
        ParticleSystem par = GetBonusScoreExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        // Pooled objects keep their last transform, so this rotation is set again on every use.
        // The other effects keep whatever rotation their prefab or last use left.
        par.transform.eulerAngles = new Vector3(270, 0, 0);
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Create a effect that a heart explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateHeartExplodeEffect(Vector3 worldPos)
    {
        ParticleSystem par = GetHeartExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Create a effect that a magnet explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateMagnetExplodeEffect(Vector3 worldPos)
    {
        ParticleSystem par = GetMagnetExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Create a effect that a cube explodes at worldPosition
    /// </summary>
    /// <param name="worldPos"></param>
    public void CreateCubeExplodeEffect(Vector3 worldPos)
    {
        ParticleSystem par = GetCubeExplode();
        par.gameObject.SetActive(true);
        par.transform.position = worldPos;
        StartCoroutine(PlayParticle(par));
    }

    /// <summary>
    /// Called when a mystery box is hit. It does nothing while a coroutine event still runs,
    /// otherwise it rolls the event entries in order and fires the first that succeeds.
    /// </summary>
    public void HandleMysteryBoxEvents()
    {
        // The flag is set only inside the event coroutines. The player speed event runs at once
        // and never sets it.
        if (isHandleMysteryBoxEvent) return;
        for (int i = 0; i < mysteryBoxEventData.Length; i++)
        {
            if (Random.value <= mysteryBoxEventData[i].frequency)
            {
                MysteryBoxEventType eventType = mysteryBoxEventData[i].eventType;
                if (eventType == MysteryBoxEventType.Destroy_All_Obstacles)
                {
                    StartCoroutine(DestroyingAllObstacles());
                }
                else if (eventType == MysteryBoxEventType.Collect_All_Coins)
                {
                    StartCoroutine(CollectingAllCoins());
                }
                else if (eventType == MysteryBoxEventType.Fill_Coin)
                {
                    StartCoroutine(FillingCoins());
                }
                else if (eventType == MysteryBoxEventType.Fill_Obstacle)
                {
                    StartCoroutine(FillingObstacles());
                }
                else if (eventType == MysteryBoxEventType.Maximum_Player_Speed)
                {
                    // The method on the player is called directly; no coroutine or flag is
                    // involved.
                    PlayerController.Instance.MinimumMovingPoints();
                }
                else if (eventType == MysteryBoxEventType.Fix_Item_Position)
                {
                    if (Random.value <= 0.5f)
                    {
                        StartCoroutine(FixingPositionForItem(ItemType.Coin));
                    }
                    else
                    {
                        StartCoroutine(FixingPositionForItem(ItemType.Bonus_Score));
                    }
                }
                // Any winning roll ends the method, even for an entry whose type matches none of
                // the branches above.
                return;
            }
        }

        // When no entry wins its roll, the box still moves items, with an even chance of coins or
        // bonus scores.
        if (Random.value <= 0.5f)
        {
            StartCoroutine(FixingPositionForItem(ItemType.Coin));
        }
        else
        {
            StartCoroutine(FixingPositionForItem(ItemType.Bonus_Score));
        }
    }

}
