/*
 * Singleton speech panel. SayText shows the panel and starts a line; Update reveals it at 50
 * characters per second. Once the line is complete, Update waits 5 seconds, then hides the panel,
 * clears IsTalking and raises HubertFinish. A left click speeds up the reveal or skips the wait.
 * The panel slides even during the start screen, but text only advances after it.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class Hubert : MonoBehaviour
{
    public static Hubert Instance;
    public Animator HubertAnimator;
    public RectTransform HubertUIPanel;
    public TextMeshProUGUI HubertText;

    bool isShown;

    float yPos;
    string textToSay;
    float textProgress;
    float textWait;

    public bool IsTalking;
    public event Action HubertFinish;

    void Awake()
    {
        if (Instance != null)
        {
            Destroy(Instance.gameObject);
        }

        Instance = this;

        HubertAnimator = GetComponent<Animator>();
        HubertAnimator.SetBool("IsTalking", false);
        HubertAnimator.SetBool("IsFreakingOut", false);
    }
    void Start()
    {
        
    }

    void Update()
    {
        // The panel eases toward 600 when shown and toward 0 when hidden.
        yPos = Mathf.Lerp(yPos, isShown ? 600f : 0f, Time.deltaTime * 5f);
        HubertUIPanel.anchoredPosition = new Vector3(0, yPos, 0);

        if (UIManager.Instance.StartScreen) return;

        if (IsTalking)
        {
            textProgress += Time.deltaTime * 50;

            int charsToSpawn = (int)(textProgress);
            charsToSpawn = Mathf.Clamp(charsToSpawn, 0, textToSay.Length);

            // After 0.1 s the progress is 5, so the first five characters show; the clamp keeps
            // Substring within the string.
            HubertText.text = textToSay.Substring(0, charsToSpawn);

            if (charsToSpawn == textToSay.Length)
            {
                HubertAnimator.SetBool("IsTalking", false);

                // get 5 seconds to process
                textWait += Time.deltaTime;

                // click to skip the wait
                if (Mouse.current.leftButton.wasPressedThisFrame)
                {
                    // Adding 5 makes the wait check pass in this same frame.
                    textWait += 5f;
                }

                if (textWait >= 5f)
                {
                    // State is cleared before the event is raised, so a handler that calls
                    // SayText, as GameManager does, starts a fresh line that these two steps would
                    // otherwise undo.
                    SetShown(false);
                    IsTalking = false;
                    HubertFinish?.Invoke();
                }

                
            }
            else if (Mouse.current.leftButton.wasPressedThisFrame)
            {
                // click to speed up the text
                textProgress += 300f;
            }
        }

        
    }

    public void SetShown(bool shown)
    {
        isShown = shown;
        HubertAnimator.SetBool("IsTalking", false);
        HubertAnimator.SetBool("IsFreakingOut", false);
    }

    public void SayText(string text, bool freakOut = false)
    {
        SetShown(true);
        IsTalking = true;

        HubertAnimator.SetBool("IsTalking", !freakOut);
        HubertAnimator.SetBool("IsFreakingOut", freakOut);

        textWait = 0f;
        textProgress = 0f;
        textToSay = text;
    }
}
