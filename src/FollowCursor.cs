/*
 * Hides the system cursor and moves a UI element to the mouse each frame, converting the screen
 * point into the parent canvas's local space. The child image shows one sprite while the right
 * button is held and another otherwise; with the left button held it tilts 20 degrees. Escape
 * shows the system cursor again but the element keeps following.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

public class FollowCursor : MonoBehaviour
{
    private RectTransform rectTransform;
    private Canvas canvas;

    private Image image;

    [SerializeField] private Sprite pointerSprite;
    [SerializeField] private Sprite cleanSprite;
    [SerializeField] private Sprite grabSprite;
    
    void Start()
    {
        image = GetComponentInChildren<Image>();
        
        Cursor.visible = false;
        rectTransform = GetComponent<RectTransform>();
        canvas = GetComponentInParent<Canvas>();
    }

    // Update is called once per frame
    void Update()
    {
        Vector2 position;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(canvas.transform as RectTransform, Mouse.current.position.ReadValue(), canvas.worldCamera, out position);

        rectTransform.anchoredPosition = position;

        if (Keyboard.current.escapeKey.wasPressedThisFrame)
        {
            Cursor.visible = true;
        }

        if (Mouse.current.rightButton.isPressed)
        {
            image.sprite = cleanSprite;
        }
        else
        {
            image.sprite = pointerSprite;
            if (Mouse.current.leftButton.isPressed)
            {
                // The tilt only changes while the right button is up, because the right-button
                // branch leaves rotation as it was.
                transform.rotation = Quaternion.Euler(0, 0, 20);
            }
            else
            {
                transform.rotation = Quaternion.Euler(0, 0, 0);
            }
        }

    }
}
