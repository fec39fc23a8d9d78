using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Linq.Expressions;
using static Belsadex.Bravetor.Analytics.Events;
using Belsadex.Bravetor.Core.Audio;

/// <summary>
/// GameManager es el componente responsable de manejar la dificultad del juego utilizado por los niños.
/// </summary>
public class GameManager : MonoBehaviour {

    /// <summary>
    /// Referencia a la única instancia que debe existir en el juego de esta clase
    /// </summary>
    private static GameManager _instance = null;
    /// <summary>
    /// Lazily located on first access; returns null if no GameManager is in the scene.
    /// </summary>
    public static GameManager instance {
        get {
            if (_instance == null) {
                _instance = GameObject.FindObjectOfType<GameManager>();
            }
            return _instance;
        }
    }

    private RalrezoManager _ralrezoManager;

    /// <summary>
    /// Ficheros de las tablas de configuracion de los distintos niveles
    /// </summary>
    public struct LevelsConfig
    {
        /// <summary>
        /// Weight of each idle timeout in the level-down score; it can be fractional.
        /// </summary>
        public float TimeOutValue;
        public float TimeToLevelUpValue;
        public int CorrectValueToLevelUp;//Aciertos consecutivos
        /// <summary>
        /// Threshold for the level-down score, which combines timeouts and consecutive wrong
        /// answers.
        /// </summary>
        public int WrongValueToLevelDown;//minima diferencia de fallos.
    }
    public LevelsConfig m_levelsConfig;

    /// <summary>
    /// Level number to function-name lists. Entry 0 runs immediately and entry 1 runs after the
    /// longest delay returned by entry 0.
    /// </summary>
    private Dictionary<int, List<string>[]> levels;

    /// <summary>
    /// Indica el tiempo actual del juego.
    /// Se suman en cada Update() los segundos pasados.
    /// </summary>
    private float _currentTime;

    /// <summary>
    /// Indica si el juego está en ejecución
    /// Se pone a true al llamar a start() y false al llamar a exit()
    /// </summary>
    private bool _lessonInProgress;

    /// <summary>
    /// Indica si hay un objetivo en curso
    /// Se pone a true al llamar a StartObjective() y false al llamar a FinishObjective()
    /// </summary>
    private bool _objectiveInProgress;


    private int _incorrectAnswers;
    private int _correctAnswers;
    /// <summary>
    /// Idle timeouts in the current objective; zeroed by StartObjective and ChangeEffectiveLevel.
    /// </summary>
    private int _timeOutNumber;

    private int _effectiveLevel;


    private string _objective = string.Empty;
    private string _topic     = string.Empty;

    private int _totalIncorrect;


    private GameController _gameController;
    //Stats
    private long lessonDuration;
    private float lessonStartTime;

    public int initial_user_knowledge = 3;
    private int initialLevel;

    //valores configurables
    public float timeOut = 8f;
    public AFK_MODE afkMode = AFK_MODE.AFK_ALL;
    public float accel_threshold = .2f;

    private bool completed = false;

    private int totalObjectives = 0;

    private float timeEndObjetive;

    public bool debugMode = false;

    //Elementos generales del control de nivel

    private int correctConsecutive = 0;

    private int wrongConsecutive = 0;

    private LessonLevelController gearController = null;

    private Hashtable m_infoObjectives;

    public enum AFK_MODE
    {
        AFK_MOUSE_ONLY,
        AFK_GYRO_ONLY,
        AFK_ALL
    }

    // Use this for initialization
    void Awake() {

        // Keeps only the first GameManager; later copies destroy their own GameObject.
        if (_instance == null) {
            _instance = this;
        } else if (this != _instance) {
            Destroy(gameObject);
        } 
        _ralrezoManager = RalrezoManager.GetInstance();

        TextAsset levelsTextAsset = Resources.Load<TextAsset>("levels_configuration");

        levels = new Dictionary<int, List<string>[]>();


        string serialized = levelsTextAsset.text;

        JSON file = new JSON();
        file.serialized = serialized;

        file = file.ToJSON("levels");

        Dictionary<string, System.Object> fields = file.fields;

        // Each key under "levels" must parse as an integer, and a duplicate number throws on Add.
        foreach (KeyValuePair<string, System.Object> levelEntry in fields)
        {
            List<string>[] startFunctions;

            JSON param = file.ToJSON(levelEntry.Key);
            startFunctions = param.ToArray<List<string>>("start");

            levels.Add(Convert.ToInt32(levelEntry.Key), startFunctions);

        }

        _lessonInProgress = false;
        _objectiveInProgress = false;
        completed = false;

        m_infoObjectives = new Hashtable();

        // With no config, every threshold stays 0, so the level-up check passes whenever levels
        // are checked.
        SetLevelsConfig(ConfigJSONReader.getLevelsConfig());

    }

    // Update is called once per frame
    void Update() {
        if (_lessonInProgress)
            lessonDuration = (long)(Time.time - lessonStartTime);
        // The idle clock only runs during an objective and pauses while a sound is playing, so
        // prompts do not count as idle time.
        if(_lessonInProgress && _objectiveInProgress && UtilSound.instance._soundPlaying == null)
        {
            _currentTime += Time.deltaTime;
            timeEndObjetive += Time.deltaTime;
            checkInput();
            if(_currentTime >= timeOut)
            {
                TimeOut();
                // Resets after firing, so timeouts repeat every timeOut seconds while the child
                // stays idle.
                _currentTime = 0f;
            }
        }

    }

    private void SetLevelsConfig(JSON a_levelsConfig)
    {
        if (a_levelsConfig != null)
        {
            m_levelsConfig.TimeOutValue = a_levelsConfig.ToFloat("timeoutValue", 0.0f);
            m_levelsConfig.TimeToLevelUpValue = a_levelsConfig.ToFloat("timeLevelUpValue", 0.0f);
            m_levelsConfig.CorrectValueToLevelUp = a_levelsConfig.ToInt("levelUpValue", 0);
            m_levelsConfig.WrongValueToLevelDown = a_levelsConfig.ToInt("levelDownValue", 0);
        }
    }

    private void ExecuteStart()
    {
        // Throws if the effective level has no entry in the levels table.
        ExecuteAllFunctions(levels[_effectiveLevel]);
    }


    private void TimeOut()
    {

        DebugSystem.Log("Time out, " + (_timeOutNumber + 1) + " time" );

        // The lesson and the objective must both be in progress, because the timer can only fire
        // during an objective.
        if(_lessonInProgress == false || _objectiveInProgress == false)
        {
            DebugSystem.LogError("Timeout_Error", string.Format("[Lesson {0}] Timeout notified when the lesson or the objective haven't started", 
                                                                ActivityPlaylistMgr.GetInstance().CurrentActivity.ID));
            return;
        }
        _timeOutNumber++;
        DebugSystem.Log("Timeout -> Check Level");
        // A timeout breaks any correct streak before the level is checked.
        correctConsecutive = 0;
        CheckEffectiveLevel();
        if (_gameController)
        {
            ExecuteStart();
        }


    }



    /// <summary>
    /// Sets the level directly, without the min/max bounds applied by CheckEffectiveLevel, and
    /// clears all streak counters.
    /// </summary>
    public void ChangeEffectiveLevel(int newLevel)
    {
        _effectiveLevel = newLevel;
        correctConsecutive = 0;
        wrongConsecutive = 0;
        _timeOutNumber = 0;
    }


    /// <summary>
    /// Informa que se ha empezado la ejecución de la lección correspondiente.
    /// La lección recibe un nivel, determinado por este GameManager 
    /// que determinará la dificultad del juego correspondiente.
    /// </summary>
    public void StartLesson()
    {

        DebugSystem.Log("Start lesson, level " + _effectiveLevel );
        
        if (_lessonInProgress || _objectiveInProgress)
        {
            Logs.SendLogInfo("Start_Lesson", string.Format("[Lesson {0}] StartLesson notified when the lesson had already started, or there's an objective in progress", 
                                                           AppController.GetInstance().CurrentActivity.ID));
            return;
        }

        // Must run before any answer is reported, because CheckEffectiveLevel uses the gear
        // controller created here.
        _lessonInProgress = true;
        lessonStartTime = Time.time;
        _objective = string.Empty;
        _incorrectAnswers = 0;
        _totalIncorrect = 0;
        _correctAnswers = 0;
        _timeOutNumber = 0;

        GameObject gearGameObject = GameObject.Instantiate(ResourcesMgr.instance.LoadFromResources<GameObject>("Interface/LessonLevel/Learning Gear"));

        gearController = gearGameObject.GetComponent<LessonLevelController>();

        gearController.Init(_effectiveLevel);
        // The gear is created in every case but hidden in plain lesson mode.
        if (RalrezoManager.User().AppState == User.AppStateType.STAND_ALONE)
            gearGameObject.SetActive(false);
    }

    //Informa que se ha acabado la ejecución de la lección.
    //La lección informa al GameManager que ha acabado. Aquí se sube el nivel del niño en el tema correspondiente.
    public void FinishLesson()
    {

        DebugSystem.Log("Finish lesson, level " + _effectiveLevel);

        if (_lessonInProgress == false || _objectiveInProgress)
        {
            Logs.SendLogInfo("Finish_Lesson", string.Format("[Lesson {0}] FinishLesson notified when it hasn't started, or there's an objective in progress", 
                                                            AppController.GetInstance().CurrentActivity.ID));
            return;
        }

        // Clearing the flag here stops Exit from also lowering the child's level for this topic.
        _lessonInProgress = false;

        if (_ralrezoManager)
        {
            RalrezoManager.GetInstance().user.getCurrentChild().levelUp(AppController.GetInstance().CurrentActivity.GetTopicName());
        }
        // Read by Exit and stored as the activity's completion flag.
        completed = true;
    }

    //Informa que se ha empezado un objetivo dentro de la lección actual.
    //Reinicia los contadores del objetivo y ejecuta las funciones del nivel actual.
    public void StartObjective(string objective)
    {

        DebugSystem.Log("Start Objective " + objective + ", level " + initialLevel);

        if (!_lessonInProgress || _objectiveInProgress)
        {
            Logs.SendLogInfo("Start_Objective", string.Format("[Lesson {0}] StartObjective notified when the lesson hasn't started, or the previous objective hasn't finished", 
                                                              AppController.GetInstance().CurrentActivity.ID));
            return;
        }

        // Only the wrong-answer count and timeouts restart per objective; the consecutive streaks
        // carry over between objectives.
        _objective = objective;
        _incorrectAnswers = 0;
        _timeOutNumber = 0;

        _objectiveInProgress = true;

        _currentTime = 0f;
        timeEndObjetive = 0f;

        if (_gameController)
        {
            ExecuteStart();
        }

        // An objective seen again keeps its earlier tallies; x counts correct answers and y counts
        // incorrect ones.
        if (!m_infoObjectives.ContainsKey(objective))
        {

            m_infoObjectives[objective] = new Vector2(0, 0);
        }

    }

    //Informa que se ha terminado un objetivo dentro de la lección actual.
    public void FinishObjective() {

        DebugSystem.Log("Finish Objective " + _objective + ", level " + _effectiveLevel);


        if (!_lessonInProgress || !_objectiveInProgress)
        {
            Logs.SendLogInfo("Finished_Objective", string.Format("[Lesson {0}] FinishedObjective notified when the lesson or the objective haven't started", 
                                                                  AppController.GetInstance().CurrentActivity.ID));
            return;
        }

        _objectiveInProgress = false;

    }

    //Informa de que el objetivo en curso se ha completado sin fallos.
    //Incrementa el nº de aciertos de dicho objetivo. Comprueba si hay que subir o bajar el nivel del juego.
    public void Correct()
    {

        DebugSystem.Log("Objective correct " + _objective );

        if (!_lessonInProgress || !_objectiveInProgress)
        {
            Logs.SendLogInfo("Correct_Objective", string.Format("[Lesson {0}] CorrectObjective notified when the lesson or the objective haven't started", 
                                                                AppController.GetInstance().CurrentActivity.ID));
            return;
        }


        if (_gameController)
        {
            // Also cancels any delayed re-run queued by a previous Incorrect call.
            StopAllCoroutines();
            _gameController.StopAllCoroutines();
            _gameController.CancelInvoke();

            // Pre-increment, so the first correct answer passes 1.
            _gameController.CO1(++_correctAnswers);
        }


        DebugSystem.Log("Correct -> Check Level");
        correctConsecutive++;
        wrongConsecutive = 0;
        CheckEffectiveLevel();




        // Vector2 is a value type boxed in the Hashtable, so the modified copy has to be stored
        // back.
        timeEndObjetive = 0f;

        Vector2 stats = (Vector2)m_infoObjectives[_objective];
        stats.x++;

        m_infoObjectives.Remove(_objective);
        m_infoObjectives[_objective] = stats;

    }

    //Informa de que el objetivo en curso ha fallado.
    //Incrementa el nº de fallos de dicho objetivo. 
    //Comprueba si hay que subir o bajar el nivel del juego.
    public void Incorrect()
    {

        DebugSystem.Log("Objective incorrect " + _objective + ", " + (_incorrectAnswers + 1) + " times" );

        if (!_lessonInProgress || !_objectiveInProgress)
        {
            Logs.SendLogInfo("Incorrect_Objective", string.Format("[Lesson {0}] Incorrect objective notified when the lesson or the objective haven't started", 
                                                                  AppController.GetInstance().CurrentActivity.ID));
            return;
        }

        _incorrectAnswers++;
        _totalIncorrect++;
        _currentTime = 0f;

        StopAllCoroutines();
        _gameController.StopAllCoroutines();
        _gameController.CancelInvoke();

        // The count is per objective, so the delay function sees how often this objective has been
        // failed.
        int timesWrong = _incorrectAnswers;

        // Picks FA1 or CU1 with equal chance, because the upper bound of the int Range is
        // exclusive.
        int whichFunction = UnityEngine.Random.Range(0, 2);
        float delay = whichFunction == 0 ? _gameController.FA1(timesWrong) : _gameController.CU1(timesWrong);

        // A negative start makes the idle clock count the retry delay too. For example, a delay of
        // 2 s and a timeOut of 8 s gives 10 s before a timeout fires.
        _currentTime = -delay;
        StartCoroutine( Common.functionWithDelay(ExecuteStart, delay) );


        wrongConsecutive++;
        correctConsecutive = 0;

        DebugSystem.Log("Incorrect -> Check Level");
        CheckEffectiveLevel();




        // Throws if StartObjective never added this objective, which cannot happen while the
        // in-progress check passes.
        Vector2 stats = (Vector2)m_infoObjectives[_objective];
        stats.y++;

        m_infoObjectives.Remove(_objective);
        m_infoObjectives[_objective] = stats;

    }

    //Informa que se ha terminado la lección. Detiene los sonidos y guarda los resultados de la actividad.
    public void Exit()
    {

        DebugSystem.Log("Lesson Exit, lesson in progress = " + _lessonInProgress );

        //Siempre, independientemente de si el juego se ha parado de cualquier forma.

        //Detiene los sonidos y guarda los resultados de la actividad.
        UtilSound.instance.StopAll();

        AudioEngine.StopAll();
        ActivityRuntimeData.instance.completed = completed;
        ActivityRuntimeData.instance.objectives = GetObjectivesInfo();
        ActivityRuntimeData.instance.totalObjectives = totalObjectives.ToString();
        

        // The lesson is still running only if the child left before FinishLesson, which then costs
        // one level in this topic.
        if (_lessonInProgress)
        {

            _objectiveInProgress = false;

            _lessonInProgress = false;
            //El GameController debe llamar a FinishLesson() al determinar que la lección se ha terminado,
            //pero si el niño decide parar a mitad de camino la lección aquí se baja el nivel del niño en el tema.
            RalrezoManager.GetInstance().user.getCurrentChild().levelDown(AppController.GetInstance().CurrentActivity.GetTopicName());
        } 
        

        CheckIfActiveUser();
    }

    private void CheckEffectiveLevel()
    {
        // Moves at most one step per check, kept within the smallest and largest level keys. Level
        // up takes precedence over level down.
        if (CheckLevelUp() && _effectiveLevel < levels.Keys.Max())
        {
            _effectiveLevel++;
            correctConsecutive = 0;
            gearController.LevelUp();
        }
        else if (CheckLevelDown() && _effectiveLevel > levels.Keys.Min())
        {
            _effectiveLevel--;
            wrongConsecutive = 0;
            gearController.LevelDown();
        }
    }

    // check state
    private bool CheckLevelUp()
    {
        return correctConsecutive >= m_levelsConfig.CorrectValueToLevelUp;
    }

    private bool CheckLevelDown()
    {
        // Example: 2 timeouts at 0.5 each plus 1 wrong answer gives 2.0, which is then compared
        // with the level-down threshold.
        float total = _timeOutNumber * m_levelsConfig.TimeOutValue + wrongConsecutive;
        return total >= m_levelsConfig.WrongValueToLevelDown;
    }

    //Ejecuta todas las funciones enviadas por parámetro.
    private float ExecuteAllFunctions(List<string> [] topic)
    {
        // Stays at float.MinValue when there are no immediate functions, and it is still passed as
        // the delay for the second list.
        float maxNoDelay = float.MinValue;

        if (_gameController)
        {
            if (topic.Length > 0)
            {

                foreach (string name in topic[0])
                {

                    var myType = _gameController.GetType();
                    // Looks up public methods by exact name; a name missing from the controller
                    // yields a null MethodInfo.
                    MethodInfo mi = myType.GetMethod(name);
                    maxNoDelay = Mathf.Max(maxNoDelay,ExecutionUtils.ExecuteFunctionWithNoDelay(mi, _gameController));
                }
            }

            if (topic.Length > 1)
            {
                foreach (string name in topic[1])
                {
                    ExecutionUtils.ExecuteFunctionWithDelay(name, maxNoDelay, _gameController);
                }
            }
        }

        return (maxNoDelay);
    }

    //Cada vez que se registra un nuevo minijuego, registra su tema
    //y obtiene el nivel actual del niño para ese tema.
    public void SetGameController(GameController controller, int totalObjectives) {


        // Returning here leaves the previous controller and level in place.
        if (controller._gameTopic == null || controller._gameTopic == string.Empty)
        {
            Logs.SendLogInfo("GameController_Fail", controller.name + " controller hasn't defined a game topic. Set it in Unity editor.");
            return;
        }

        _gameController = controller;

        _topic = AppController.GetInstance().CurrentActivity.GetTopicName();

        // Registers the topic with the starting knowledge for a child who has not played it yet.
        _ralrezoManager.user.getCurrentChild().RegisterNewTopic(_topic, initial_user_knowledge);

        initialLevel = _ralrezoManager.user.getCurrentChild().GetLevelForTopic(_topic);

        // The effective level starts from the child's stored level for this topic.
        _effectiveLevel = initialLevel;

        this.totalObjectives = totalObjectives;
    }

    public void checkInput() {

     

        // Any held mouse or touch input, or acceleration above the threshold on any axis, counts
        // as activity and restarts the idle clock, depending on afkMode.
        if (Input.GetMouseButton(0))
        {

            if (afkMode == AFK_MODE.AFK_MOUSE_ONLY || afkMode == AFK_MODE.AFK_ALL)
            {
                _currentTime = 0f;
            }
        }
        if ((Input.gyro.userAcceleration.x > accel_threshold) || (Input.gyro.userAcceleration.y > accel_threshold) ||
           (Input.gyro.userAcceleration.z > accel_threshold))
        {
            if (afkMode == AFK_MODE.AFK_GYRO_ONLY || afkMode == AFK_MODE.AFK_ALL)
            {
                _currentTime = 0f;
            }
        }
    }


    public bool IsObjectiveInProgress() {
        return (_objectiveInProgress);
    }

    public int GetCurrentLevel() {
        return (_effectiveLevel);
    }

    public bool IsLevelCompleted()
    {
        return (completed);
    }


    private void OnApplicationPause(bool pauseStatus) {
        if (pauseStatus)
            CheckIfActiveUser();
    }

    private void CheckIfActiveUser()
    {
        // Sends the active-user event at most once while activeUser stays true.
        if (lessonDuration >= 20 && !RalrezoManager.GetInstance().activeUser)
        {
            RalrezoManager.GetInstance().activeUser = true;
            GeneralEvents.SendActiveUser();
        }
    }


    public Hashtable GetObjectivesInfo()
    {
        Hashtable result = new Hashtable();
        foreach(string key in m_infoObjectives.Keys)
        {
            Vector2 objectiveStats = (Vector2)m_infoObjectives[key];
            // Each entry becomes a pair of strings: correct count first, incorrect count second.
            result[key] = new string[] {objectiveStats.x.ToString(), objectiveStats.y.ToString()};
        }
        return result;
    }

    public int GetTotalObjectives()
    {
        return totalObjectives;
    }
}
