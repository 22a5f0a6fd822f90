/*
 * Shows a debug overlay: Update counts frames, recomputes FPS every fpsUpdateInterval seconds of
 * real time, colours the label by that rate, and writes screen size, game time and scale, Unity
 * time, the selected role and the FB state into it. Enabling or disabling the component shows or
 * hides the panel.
 */
using UnityEngine;

public class GameDebug : MonoBehaviour
{
    public GameObject debugPanel;
    public UILabel debugLabel;

    public float fpsUpdateInterval = 0.5f;

    private float fpsLastInterval;
    private int fpsFramesCount;
    private float fps;

    // Use this for initialization
    void Start()
    {
        fpsFramesCount = 0;
        fpsLastInterval = Time.realtimeSinceStartup;
    }

    // Update is called once per frame
    void Update()
    {
        fpsFramesCount++;
        if (Time.realtimeSinceStartup >= fpsLastInterval + fpsUpdateInterval)
        {
            // Frames divided by real elapsed seconds, e.g. 30 frames in 0.5 s gives 60;
            // realtimeSinceStartup keeps counting while Time.timeScale is 0.
            fps = fpsFramesCount / (Time.realtimeSinceStartup - fpsLastInterval);
            fpsFramesCount = 0;
            fpsLastInterval = Time.realtimeSinceStartup;
        }

        if (debugLabel != null)
        {
            // Below 30 is red, 30 up to 50 is yellow, 50 and above is green.
            if (fps < 30)
            {
                debugLabel.color = Color.red;
            }
            else if (fps < 50)
            {
                debugLabel.color = Color.yellow;
            }
            else
            {
                debugLabel.color = Color.green;
            }

            string text = string.Format("FPS: {0:0.000}\n\r", fps);
            text += string.Format("RECT: {0}, {1}\n\r", Screen.width, Screen.height);

            text += string.Format("GameTime: {0:0.00} - {1:0.00}\n\r", GameTime.time, GameTime.timeScale);
            text += string.Format("Time: {0:0.00}\n\r", GameTime.unityTime);

            GameRole.Data roleData = GameMain.role.selectedRoleData;
            if (roleData != null)
            {
                text += string.Format("Role: {0}, {1}\n\r", roleData.nameKey, roleData.lv);
            }
            
            text += string.Format("FB: {0}", FB.IsInitialized ? (FB.IsLoggedIn ? "LoggedIn" : "Un-LoggedIn") : "Un-Initialized");

            debugLabel.text = text;
        }
    }

    void OnEnable()
    {
        if (debugPanel != null)
        {
            debugPanel.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (debugPanel != null)
        {
            debugPanel.SetActive(false);
        }
    }
}
