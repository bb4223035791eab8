/*
 * Singleton that holds the score and game state, eases the camera's size and root position toward
 * target values, and paces visitor deaths. Update allows deaths again once enough time has passed
 * since the last one and forces one after 10 seconds; OnVisitorDied resets both flags.
 * OnHubertFinish steps through a short scripted sequence of camera moves and lines, keyed by
 * hubertIndex.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;


public class GameManager : MonoBehaviour
{
    [SerializeField] Transform CameraRoot;
    public static GameManager Instance { get; private set; }
    Camera _mainCamera;

    float _targetOrthographicSize = 5f;
    Vector3 _targetCameraPosition = Vector3.zero;

    [SerializeField] float _camSize = 34.7f;

    [SerializeField] float _currentScore = 0;

    public bool ForceDeath = true;
    public bool AllowDeath = true;
    float TimeSinceLastDeath = 100f;

    public float AllowDeathThreshold = 5;

    bool _isGameAllowedToPlay;
    /// <summary>
    /// Play requires that StartGame has run, Hubert is not talking and the start screen is gone.
    /// Anything that checks IsPlaying, such as Corpse, pauses while Hubert speaks.
    /// </summary>
    public bool IsPlaying { get { return _isGameAllowedToPlay && !Hubert.Instance.IsTalking && !UIManager.Instance.StartScreen; } private set { _isGameAllowedToPlay = value; } }

    public int hubertIndex;

    public Transform MeatGrinder;

    int _casualties = 0;

    void Awake()
    {
        if (Instance != null)
        {
            // A newer instance takes over, and the older instance's object is destroyed.
            Destroy(Instance.gameObject);
        }

        Instance = this;
        _mainCamera = Camera.main;

        _targetOrthographicSize = _camSize;
    }

    void Start()
    {
        UIManager.Instance.SetScore(_currentScore.ToString());
        Hubert.Instance.HubertFinish += OnHubertFinish;
    }

    public void StartGame()
    {
        IsPlaying = true;
        Hubert.Instance.SayText("Hey there! I'm Hubert, the loveable mascot of Hubert Land! Let's take care of the visitors together and make sure they can enjoy their day!");
    }

    void Update()
    {
        if (UIManager.Instance.StartScreen) return;
        // The blend factor is deltaTime times 5, so at a 0.01 s frame the camera closes 5% of the
        // remaining gap.
        _mainCamera.orthographicSize = Mathf.Lerp(_mainCamera.orthographicSize, _targetOrthographicSize, Time.deltaTime * 5f);
        CameraRoot.position = Vector3.Lerp(CameraRoot.position, _targetCameraPosition, Time.deltaTime * 5f);

        TimeSinceLastDeath += Time.deltaTime;
        // The threshold drops by only 0.0001 per second, so it takes about 10,000 seconds to lower
        // it by one second.
        AllowDeathThreshold -= Time.deltaTime * 0.0001f;
        // With the default threshold of 5, deaths are allowed again 5 s after the last one.
        AllowDeath = TimeSinceLastDeath > AllowDeathThreshold;

        // After 10 s without a death, the next allowed attraction exit kills regardless of the
        // random roll.
        if (TimeSinceLastDeath > 10)
        {
            ForceDeath = true;
        }
    }

    public void EndGame(Vector3 position)
    {
        Debug.Log("Game Over");
        UIManager.Instance.EndGame();

        if (Keyboard.current.spaceKey.wasReleasedThisFrame)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }

        _targetCameraPosition = position;
        _targetOrthographicSize = 3;
        IsPlaying = false;
    }

    public void UpdateScore(float score, Vector3 position)
    {
        _currentScore += score;
        UIManager.Instance.SetScore(_currentScore.ToString());

        // A score below zero ends the game and zooms the camera toward the position that caused
        // the change.
        if (_currentScore < 0)
        {
            EndGame(position);
        }
    }

    public void OnVisitorDied(Corpse corpse)
    {
        // Only the first casualty pulls the camera to the body and triggers the freaked-out line.
        if (_casualties == 0)
        {
            _targetCameraPosition = corpse.transform.position;
            _targetOrthographicSize = 3;

            Hubert.Instance.SayText("Oh no! A visitor has died! Let's quickly hide that little annoyance so the other visitors can keep having fun!", true);
        }
        _casualties++;

        TimeSinceLastDeath = 0;
        AllowDeath = false;
        ForceDeath = false;
    }

    void OnHubertFinish()
    {
        // Trace of the sequence: the intro ends at index 0 and the camera returns to the overview.
        // The first-death line ends at index 1, and the camera is sent to the meat grinder with a
        // new line. That line ends at index 2, and the camera goes back to the overview.
        if (_isGameAllowedToPlay && hubertIndex <= 1)
        {
            _targetCameraPosition = Vector3.zero;
            _targetOrthographicSize = _camSize;
        }

        // 2nd hubert
        if (hubertIndex == 1)
        {
            _targetCameraPosition = MeatGrinder.position;
            _targetOrthographicSize = 6f;

            Hubert.Instance.SayText("We can use our park's handy meat grinder to resolve that!");
        }

        if (hubertIndex == 2)
        {
            _targetCameraPosition = Vector3.zero;
            _targetOrthographicSize = _camSize;
        }

        hubertIndex++;
    }
}
