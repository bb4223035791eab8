/*
 * Drives the screens: the home screen until space starts the game through GameManager, the HUD
 * during play, and the game-over screen after EndGame, where space reloads the active scene. A
 * coroutine alternates the blue and red backgrounds every switchTime seconds for as long as this
 * object runs. Other scripts reach it through the static Instance to set the score text and spawn
 * thought bubbles.
 */
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UIManager : MonoBehaviour
{
    [SerializeField] private GameObject GameOverUI;
    [SerializeField] private GameObject HUDUI;
    [SerializeField] private GameObject BlueBGUI;
    [SerializeField] private GameObject RedBGUI;
    [SerializeField] private GameObject HomeScreenUI;
    
    [SerializeField] private float switchTime = 0.5f;
    
    [SerializeField] private TMP_Text _score;
    [SerializeField] private TMP_Text _endScore;
    
    [SerializeField] private ThoughtBubble ThoughtBubblePrefabHappy;
    [SerializeField] private ThoughtBubble ThoughtBubblePrefabSad;
    [SerializeField] private ThoughtBubble ThoughtBubblePrefabDead;
    
    public bool StartScreen = true;
    public bool EndScreen;
    
    public static UIManager Instance;
    
    void Awake()
    {
        // A newer instance replaces the older one by destroying the previous object.
        if (Instance != null)
            Destroy(Instance.gameObject);
        
        Instance = this;
    }

    void Start()
    {
        GameOverUI.SetActive(false);
        HUDUI.SetActive(false);
        HomeScreenUI.SetActive(true);
        StartCoroutine(SwitchImages());
    }
    
    private void Update()
    {
        if (Keyboard.current.spaceKey.wasPressedThisFrame && StartScreen)
        {
            HomeScreenUI.SetActive(false);
            HUDUI.SetActive(true);
            StartScreen = false;
            
            GameManager.Instance.StartGame();
        }
        
        // EndScreen is set only by EndGame, so restarting is possible only after game over.
        if (Keyboard.current.spaceKey.wasPressedThisFrame && EndScreen){
            SceneManager.LoadScene(SceneManager.GetActiveScene().name);
        }
    }
    
    public void AddThoughtBubble(Transform target, ThoughtBubble.ThoughtBubbleType thoughtBubbleType)
    {
        // Happy bubbles are never shown; the Dead and Sad types pick their own prefabs.
        if (thoughtBubbleType == ThoughtBubble.ThoughtBubbleType.Happy)
            return;
        
        var prefab = ThoughtBubblePrefabHappy;
        if (thoughtBubbleType == ThoughtBubble.ThoughtBubbleType.Dead)
        {
            prefab = ThoughtBubblePrefabDead;
        }
        else if (thoughtBubbleType == ThoughtBubble.ThoughtBubbleType.Sad)
        {
            prefab = ThoughtBubblePrefabSad;
        }
        
        // Bubbles are parented under the HUD, so they are hidden with it when the game ends.
        var thoughtBubble = Instantiate(prefab, HUDUI.transform);
        thoughtBubble.Setup(target);
    }
    
    IEnumerator SwitchImages()
    {
        while (true)
        {
            BlueBGUI.SetActive(true);
            RedBGUI.SetActive(false);
            yield return new WaitForSeconds(switchTime);
            BlueBGUI.SetActive(false);
            RedBGUI.SetActive(true);
            yield return new WaitForSeconds(switchTime);
        }
    }

    public void EndGame()
    {
        EndScreen = true;
        GameOverUI.SetActive(true);
        HUDUI.SetActive(false);
        
        // Copies the already formatted HUD text, including its "Score: " prefix.
        _endScore.text = _score.text;
    }

    public void SetScore(string scoreText)
    {
        _score.text = $"Score: {scoreText}";
    }
}
