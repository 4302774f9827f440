/*
 * Pinch-zooms a UI image around the point between two fingers and keeps its scale between 1 and
 * 10. A pointer-down on the image arms the gesture, and Update then tracks touches until none
 * remain. When a second finger lands, the ScrollRect is disabled so panning stops while zooming.
 * It is re-enabled once fewer than two fingers remain. The width and height given to SetIamgeSize
 * feed the pivot math, so they must match the image's unscaled size.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UIDragAndZoom : MonoBehaviour, IPointerDownHandler
{

    void Start()
    {
        mTransform = GetComponent<RectTransform>();
        Input.multiTouchEnabled = true;//启动多点触控
        // A default size applies until a caller such as the photo panel supplies the real one.
        SetIamgeSize(800, 800);
    }
    private Vector3 firstTouch = Vector3.zero;
    private Vector3 secondTouch = Vector3.zero;
    private float lastDistance;    //第二个手指按下前，两个手指的距离       
    private float twoTouchDistance;    //第二个手指按下时，两个手指的距离
    private bool isTwoTouch;    //记录是否为双指操作
    bool isSecondUp = true;
    /// <summary>
    /// 按下之后开始拖拽，移动端有效
    /// </summary>
    private bool mIsCanDrag;
    private bool mIsSoSamll;
    private Vector2 mTouchCenter = Vector2.zero;
    private float mIamgeWidth;
    private float mIamgeHeight;
    private RectTransform mTransform;

    #region 移动图片
    public ScrollRect mScrollRect;
    public Transform mViewport;
    public void SetIamgeSize(float width, float height)
    {
        mIamgeWidth = width;
        mIamgeHeight = height;
    }
    void Update()
    {
        if (mIsSoSamll)
        {
            mIsSoSamll = false;
        }
        #region 手指缩放图片
        if (mIsCanDrag)
        {
            if (Input.touchCount == 0)
            {
                //结束拖拽
                EndDrag();
            }
            if (Input.touchCount > 1)
            {   //判断这个手指滑动的是否属于触屏开始的第一个手指  并且是在 双手指滑动开始位置绘画操作记录 声明双手指触屏开始  
                // The distance is reset only when the second finger first touches down, so the
                // first zoom step measures from that moment.
                if (Input.GetTouch(1).phase == TouchPhase.Began)
                {
                    mScrollRect.enabled = false;
                    //获取多点触控
                    isTwoTouch = true;
                    firstTouch = Input.touches[0].position;
                    secondTouch = Input.touches[1].position;
                    lastDistance = Vector2.Distance(firstTouch, secondTouch);    //双指在屏幕上的距离
                }

                if (isTwoTouch)
                {
                    firstTouch = Input.touches[0].position;
                    secondTouch = Input.touches[1].position;
                    twoTouchDistance = Vector2.Distance(firstTouch, secondTouch);    //双指在屏幕上的距离
                    mTouchCenter = (secondTouch + firstTouch) / 2;
                    Vector3 imageOldScale = new Vector3(mTransform.localScale.x, mTransform.localScale.y, 1);
                    //计算缩放距离比例
                    float zoomScale = (twoTouchDistance - lastDistance) / 300f;
                    Vector3 disScale = new Vector3(zoomScale, zoomScale, 0);
                    Vector2 oldPviot = mTransform.pivot;
                    // The pivot moves to the touch centre, expressed as a fraction of the scaled
                    // size, and the x scale is used for both axes since scale stays uniform. With
                    // width 1000, scale 2, pivot 0.5 and the centre 200 pixels to the right, the
                    // new pivot x is 0.6.
                    mTransform.pivot = new Vector2(((mTouchCenter.x - mTransform.position.x) / (mIamgeWidth * mTransform.localScale.x) + oldPviot.x),
                        (mTouchCenter.y - mTransform.position.y) / (mIamgeHeight * mTransform.localScale.x) + oldPviot.y);
                    // Moving the pivot would shift the image, so the position moves by the same
                    // amount: 0.1 times 1000 times 2 is 200, which keeps the image in place.
                    mTransform.localPosition = new Vector2(mTransform.localPosition.x + (mTransform.pivot.x - oldPviot.x) * mIamgeWidth * mTransform.localScale.x,
                        mTransform.localPosition.y + (mTransform.pivot.y - oldPviot.y) * mIamgeHeight * mTransform.localScale.x);
                    mTransform.localScale = imageOldScale + disScale;
                    lastDistance = twoTouchDistance;
                }
            }
            else if (Input.touchCount <= 1 && isTwoTouch)
            {
                mScrollRect.enabled = true;
                isTwoTouch = false;
            }
        }
        #endregion
        // Clamping runs every frame, not only during a pinch, and reparents the image under
        // mViewport before fixing the scale.
        if (mTransform.localScale.x > 10)
        {
            if (transform.parent != mViewport)
            {
                transform.parent = mViewport;
            }
            mTransform.localScale = new Vector3(10, 10, 1);
        }
        if (mTransform.localScale.x < 1)
        {
            if (transform.parent != mViewport)
            {
                transform.parent = mViewport;
            }
            mTransform.localScale = new Vector3(1, 1, 1);
        }
    }
    #endregion

    public void OnPointerDown(PointerEventData eventData)
    {
        mIsCanDrag = true;
    }
    private void EndDrag()
    {
        mIsCanDrag = false;
        firstTouch = Vector3.zero;
        secondTouch = Vector3.zero;
        //当上传的图片太小要还原到原大小
        if (mTransform.localScale.x < 1)
        {
            mIsSoSamll = true;
        }
    }
}
