using UnityEngine;

public static class ScreenHelper
{
    // Used to support specific high-res phones

    static float origionalDPI = -1;
    static int origionalScreenWidth = -1;
    static int origionalScreenHeight = -1;
    
    public static int OrigionalScreenWidth
    {
        get
        {
            if (origionalScreenWidth == -1)
                origionalScreenWidth = Screen.width;

            return origionalScreenWidth;
        }
    }

    public static int OrigionalScreenHeight
    {
        get
        {
            if (origionalScreenHeight == -1)
                origionalScreenHeight = Screen.height;

            return origionalScreenHeight;
        }
    }

    public static float OrigionalDPI
    {
        get
        {
            if (origionalDPI == -1)
                origionalDPI = Screen.dpi;

            return origionalDPI;
        }
    }


    public static void OverrideOrigionalScreenSizes(int width, int height, float dpi)
    {
        origionalScreenWidth = width;
        origionalScreenHeight = height;
        origionalDPI = dpi;
    }



    public static Vector2 GetScreenSizeCM(bool doRound = false)
    {
        float dpiX = OrigionalDPI;
        float dpiY = OrigionalDPI;

#if UNITY_ANDROID && !UNITY_EDITOR

        dpiX = DisplayMetricsAndroid.XDPI;
        dpiY = DisplayMetricsAndroid.YDPI;

        if (float.IsInfinity(dpiX) || float.IsNaN(dpiX) || float.IsInfinity(dpiY) || float.IsNaN(dpiY))
        {
            Debug.LogError("GetScreenSizeCM error: Native Android XDPI & YDPI went wrong...");
             
            dpiX = origionalDPI;
            dpiY = origionalDPI;

        } else
        {
            Debug.Log("GetScreenSizeCM - DisplayMetricsAndroid succes. xdpi: " + dpiX + ", ydpi: " + dpiY);
        }

#endif


        float inchWidth = OrigionalScreenWidth / dpiX;
        float cmWidth = inchWidth * 2.54f;

        float inchHeight = OrigionalScreenHeight / dpiY;
        float cmHeight = inchHeight * 2.54f;


        if (doRound)
        {
            cmWidth = Mathf.Round(cmWidth * 10) / 10;
            cmHeight = Mathf.Round(cmHeight * 10) / 10;
        }

        return new Vector2(cmWidth, cmHeight);
    }



    public static float GetResolutionChangedRatio()
    {
        return (float)Screen.width / (float)OrigionalScreenWidth;
    }
}
