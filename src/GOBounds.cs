/*
 * Draws a screen-space rectangle around a target object on each GUI pass. It projects the eight
 * corners of the renderer bounds through the camera, or of a flat square of defaultBoundsHalfSize
 * when the target has no renderer. It then takes the extreme screen coordinates and draws tex over
 * that area, or an empty box if tex is null.
 */
using UnityEngine;

public class GOBounds : MonoBehaviour
{
    public GameObject target;
    public Camera cam;
    public Texture tex;
    public float defaultBoundsHalfSize = 15.0f;

    #region UNITY_MONOBEHAVIOR_METHODS

    private void OnGUI()
    {
        if (target == null)
            return;
        // 获取目标中心点和范围
        Vector3 cntr;
        Vector3 box;
        if (target.renderer != null)
        {
            cntr = target.renderer.bounds.center;
            box = target.renderer.bounds.extents;
        }
        else
        {
            cntr = target.transform.position;
            // A depth extent of zero makes the front and back corners coincide, so the fallback is
            // a flat square facing along z.
            box = new Vector3(defaultBoundsHalfSize, defaultBoundsHalfSize, 0.0f);
        }
        // Camera.main is looked up only when cam is null and is then kept in cam for later passes.
        if (cam == null) cam = Camera.main;

        // 用Bounds(Center,Size)构建体积包围盒
        Vector3[] bCVectors = new Vector3[8];
        // 将世界坐标转换为屏幕空间坐标
        bCVectors[0] = cam.WorldToScreenPoint(new Vector3(cntr.x - box.x, cntr.y + box.y, cntr.z + box.z));
        bCVectors[1] = cam.WorldToScreenPoint(new Vector3(cntr.x + box.x, cntr.y + box.y, cntr.z + box.z));
        bCVectors[2] = cam.WorldToScreenPoint(new Vector3(cntr.x - box.x, cntr.y - box.y, cntr.z + box.z));
        bCVectors[3] = cam.WorldToScreenPoint(new Vector3(cntr.x + box.x, cntr.y - box.y, cntr.z + box.z));
        bCVectors[4] = cam.WorldToScreenPoint(new Vector3(cntr.x - box.x, cntr.y + box.y, cntr.z - box.z));
        bCVectors[5] = cam.WorldToScreenPoint(new Vector3(cntr.x + box.x, cntr.y + box.y, cntr.z - box.z));
        bCVectors[6] = cam.WorldToScreenPoint(new Vector3(cntr.x - box.x, cntr.y - box.y, cntr.z - box.z));
        bCVectors[7] = cam.WorldToScreenPoint(new Vector3(cntr.x + box.x, cntr.y - box.y, cntr.z - box.z));

        // 找出边框角点
        float leftMax, rightMax, topMax, bottomMax;
        rightMax = bottomMax = 0.0f;
        leftMax = topMax = 10000.0f;
        for (int i = 0; i < bCVectors.Length; i++)
        {
            if (bCVectors[i].x < leftMax) leftMax = bCVectors[i].x;
            if (bCVectors[i].y < topMax) topMax = bCVectors[i].y;
            if (bCVectors[i].x > rightMax) rightMax = bCVectors[i].x;
            if (bCVectors[i].y > bottomMax) bottomMax = bCVectors[i].y;
        }
        // 绘画边框包围盒的坐标
        float rectX1, rectY1, rectX2, rectY2;
        rectX1 = leftMax;
        rectY1 = topMax;
        rectX2 = rightMax;
        rectY2 = bottomMax;
        // Screen points measure y up from the bottom, while GUI rects measure y down from the top,
        // so the rect's top edge is Screen.height - bottomMax. Example: corners spanning y 300 to
        // 500 on a 1080-pixel screen give a rect at y 580 with height 200.
        if (tex != null)
            GUI.DrawTexture(new Rect(rectX1, Screen.height - rectY1 - (rectY2 - rectY1), rectX2 - rectX1, rectY2 - rectY1), tex);
        else
            GUI.Box(new Rect(rectX1, Screen.height - rectY1 - (rectY2 - rectY1), rectX2 - rectX1, rectY2 - rectY1), string.Empty);
    }

    #endregion
}
