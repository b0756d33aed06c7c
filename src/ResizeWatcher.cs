using UnityEngine;
using System.Collections.Generic;

public class ResizeWatcher : MonoBehaviour
{
    public delegate void OnScreenResized(int width, int height, bool fullscreen);

    public GameObject[] resizeMessageReceivers;
    public string resizeEventHandlerName = "OnScreenResize";
    public bool toSmallestFullscreen = false;

    private List<OnScreenResized> resizeDelegates = new List<OnScreenResized>();

    private int screenWidth;
    private int screenHeight;
    private bool fullScreen;
    private Resolution startMonitorResolution;

    void Start()
    {
        // Taken once: later fullscreen sizes and the windowed limit come from the monitor size at
        // start.
        startMonitorResolution = Screen.currentResolution;

        screenWidth = Screen.width;
        screenHeight = Screen.height;
        fullScreen = Screen.fullScreen;
    }

    public void AddResizeDelegate(OnScreenResized resized)
    {
        resizeDelegates.Add(resized);
    }

    void Update()
    {
        if (screenWidth != Screen.width || screenHeight != Screen.height || fullScreen != Screen.fullScreen)
        {
	        int newWidth, newHeight;
	        if (Screen.fullScreen)
	        {
		        newWidth = startMonitorResolution.width;
		        newHeight = startMonitorResolution.height;
		        // Takes the first listed resolution with the monitor's aspect ratio, for example
		        // 1280x720 for a 1920x1080 monitor if it comes first.
		        if (toSmallestFullscreen)
		        {
			        float aspect = (float)startMonitorResolution.width / startMonitorResolution.height;
			        foreach (var res in Screen.resolutions)
			        {
				        if (Mathf.Approximately(aspect, (float)res.width / res.height))
				        {
					        newWidth = res.width;
					        newHeight = res.height;
					        break;
				        }
			        }
		        }
	        }
	        else
	        {
		        // A window larger than the starting monitor in either direction is set back to the
		        // last applied size.
		        if (Screen.width > startMonitorResolution.width || Screen.height > startMonitorResolution.height)
		        {
			        newWidth = screenWidth;
			        newHeight = screenHeight;
		        }
		        else
		        {
			        newWidth = Screen.width;
			        newHeight = Screen.height;
		        }
	        }
	        screenWidth = newWidth;
	        screenHeight = newHeight;
	        fullScreen = Screen.fullScreen;
            Screen.SetResolution(screenWidth, screenHeight, fullScreen);

            foreach (var receiver in resizeMessageReceivers)
            {
                if (receiver != null)
                {
                    // With DontRequireReceiver, receivers without the handler are passed over
                    // without error.
                    receiver.SendMessage(resizeEventHandlerName, SendMessageOptions.DontRequireReceiver);
                }
            }
            foreach (var resized in resizeDelegates)
            {
                resized(screenWidth, screenHeight, fullScreen);
            }
        }
    }
}
