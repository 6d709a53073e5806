/*
 * Places this GameObject once at startup relative to the edges of the visible area, and can
 * optionally resize the UIWidget on the same GameObject to cover that area. The visible height is
 * taken from the reference widget's height, and the width comes from that height times the camera
 * aspect ratio. Only Start calls Align, so later changes to the fields or the screen are not
 * picked up.
 */
using UnityEngine;

public class UIAlign : MonoBehaviour
{
    /// <summary>
    /// Nine anchor points around the visible area; Nothing skips positioning but still lets the fit
    /// step run.
    /// </summary>
    public enum PIVOT
    {
        LeftTop,
        Top,
        RightTop,
        
        LeftCenter,
        Center,
        RightCenter,
        
        LeftBottom,
        Bottom,
        RightBottom,
        Nothing
    }
    public PIVOT pivot;
        
    /// <summary>
    /// Local-space offset added to the chosen anchor point; with Center it becomes the local
    /// position as is.
    /// </summary>
    public Vector2 position;    
    
    public UIWidget refHeightWidget;
    
    public enum FIT_OPTION
    {
        FULL,
        HOR,
        VER
    }
    public bool fitToScreen;
    public FIT_OPTION fitOption;
    public Camera fitCamera;

    private void Start()
    {
        Align();
    }
    
    private void Align()
    {
        if(refHeightWidget != null && pivot != PIVOT.Nothing)
        {
            Vector3 localPos = position;
            float halfHeight = refHeightWidget.height / 2.0f;
            // Example: height 720 and aspect 1.5 give halfHeight 360 and halfWidth 540, so LeftTop
            // with position (10,0) yields (-530,360).
            float halfWidth = halfHeight * Camera.main.aspect;
            switch(pivot)
            {
                case PIVOT.LeftTop:     localPos.x -= halfWidth;  localPos.y += halfHeight; break;
                case PIVOT.Top:                                   localPos.y += halfHeight; break;
                case PIVOT.RightTop:    localPos.x += halfWidth;  localPos.y += halfHeight; break;    
                
                case PIVOT.LeftCenter:  localPos.x -= halfWidth;                            break;
                case PIVOT.Center:                                                          break;
                case PIVOT.RightCenter: localPos.x += halfWidth;                            break;    
                
                case PIVOT.LeftBottom:  localPos.x -= halfWidth;  localPos.y -= halfHeight; break;
                case PIVOT.Bottom:                                localPos.y -= halfHeight; break;
                case PIVOT.RightBottom: localPos.x += halfWidth;  localPos.y -= halfHeight; break;    
            }
            
            // The Vector2 converts with z set to 0, so any z on the transform is overwritten.
            transform.localPosition = localPos;   
        }
        
        if(fitToScreen == true)
        {
            // Resizing happens only for centred or unpositioned widgets; other pivots ignore
            // fitToScreen.
            if(pivot == PIVOT.Center || pivot == PIVOT.Nothing) 
            {
                // Positioning above always uses Camera.main, while the fit step prefers fitCamera
                // when one is set.
                Camera tmpCam = fitCamera == null ? Camera.main : fitCamera;
                UIWidget widget = GetComponent<UIWidget>();
                switch( fitOption )
                {
                    case FIT_OPTION.FULL:
                        // The cast truncates, e.g. 720 * 1.5 gives a width of 1080.
                        widget.width = (int)(refHeightWidget.height * tmpCam.aspect);
                        widget.height = refHeightWidget.height;
                        break;
                    case FIT_OPTION.HOR:
                        widget.width = (int)(refHeightWidget.height * tmpCam.aspect);
                        break;
                    case FIT_OPTION.VER:
                        widget.height = refHeightWidget.height;
                        break;
                }
            }      
        }   
    }
}
