/*
 * Drives an orthographic camera from touch: two fingers pinch-zoom it and one moving finger pans
 * it, and both are ignored while PictureImporter reports a hold. SetEdges must run first for each
 * picture, since it sets the zoom range, the threshold size and the pan maxima. As the camera
 * zooms out, Resize scales those maxima down into live limits and clamps the camera into them.
 * MoveCamera reverts any axis that would leave them, and crossing the threshold size raises
 * OnSizeEdgePassed and changes the pan speed.
 */
using UnityEngine;


namespace TortaVo
{
    public class CameraController : MonoBehaviour
    {
        public Camera mainCamera;
        public float PerspectiveZoomSpeed;
        public float OrthoZoomSpeed;
        public float CameraSpeed;

        private float _maxSize;
        private float _minSize;
        private float _edgeSize;

        float _leftEdge;
        float _rightEdge;
        float _topEdge;
        float _bottomEdge;

        bool _isShowing;
        /// <summary>
        /// Set from PictureImporter.OnHold and cleared by SetEdges; while true, Update ignores all
        /// touches.
        /// </summary>
        bool _hold;

        public delegate void ShowText(bool show);
        /// <summary>
        /// Raised with true when the zoom reaches or drops below the threshold size, and with false
        /// when it rises back above it.
        /// </summary>
        public static event ShowText OnSizeEdgePassed;



        private Vector3 mouseOrigin;    
        private bool isPanning;         
        public float panSpeed = 4f;     

        /// <summary>
        /// Pan limits at the smallest zoom size, fixed by SetEdges; the live edge fields are these
        /// scaled toward zero as the camera zooms out.
        /// </summary>
        float _leftMax;
        float _rightMax;
        float _topMax;
        float _bottomMax;

        private void Awake()
        {
            _isShowing = false;
            _hold = false;
        }

        private void OnEnable()
        {
            PictureImporter.OnHold += SetHold;
        }

        private void OnDisable()
        {
            PictureImporter.OnHold -= SetHold;
        }

        private void Update()
        {
            if (Input.touchCount == 2)
            {
                if(!_hold)
                    Resize();
            }

            if (Input.touchCount == 1)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Moved)
                {
                    if (!_hold)
                        MoveCamera();
                }
            }
        }

        private void SetHold(bool state)
        {
            _hold = state;
        }

        /// <summary>
        /// Stores half the given size as the lower zoom bound; SetEdges later overwrites it with
        /// its own fixed minimum.
        /// </summary>
        public void SetMinOrthoSize(float size)
        {
            _minSize = size/2;
        }

        /// <summary>
        /// Ignored unless the size exceeds the current minimum, so SetMinOrthoSize should come
        /// first; when accepted, the camera also snaps to this size.
        /// </summary>
        public void SetMaxOrthoSize(float size)
        {
            if (size > _minSize)
            {
                mainCamera.orthographicSize = size;
                _maxSize = size;
            }
        }

        /// <summary>
        /// Re-enables input, takes the zoom range from the larger span and resets the camera to the
        /// origin at full zoom-out. Example, non-sequin, with left -4, right 4, top 3, bottom -3:
        /// the spans are 6 and 8, so _maxSize = 8 / 2 = 4 and _edgeSize = (4 - 0.12) / 8 + 0.12 =
        /// 0.605. The pan maxima become -2, 2, 1.5 and -1.5.
        /// </summary>
        public void SetEdges(float left, float right, float top, float bottom, bool sequin)
        {
            _hold = false;

            _leftEdge = left;
            _rightEdge = right;

            if (sequin)
            {
                // In sequin mode the vertical bounds are halved before the spans are compared, and
                // the max size is then not halved again.
                _topEdge = top / 2;
                _bottomEdge = bottom / 2;
            }
            else
            {
                _topEdge = top;
                _bottomEdge = bottom;
            }

            _maxSize = _topEdge - _bottomEdge;
            if ((right - left) > _maxSize)
            {
                _maxSize = right - left;
            }
            if (!sequin)
            {
                _maxSize /= 2;
            }
            _minSize = 0.12f;

            _edgeSize = (_maxSize - _minSize) / 8 + _minSize;

            _leftEdge /= 2;
            _rightEdge /= 2;
            _topEdge /= 2;
            _bottomEdge /= 2;

            _leftMax = _leftEdge;
            _rightMax = _rightEdge;
            _topMax = _topEdge;
            _bottomMax = _bottomEdge;

            mainCamera.orthographicSize = _maxSize;

            // The live limits start collapsed near the origin to match full zoom-out; the first
            // accepted pinch recomputes them from the maxima.
            _leftEdge = 0.01f;
            _rightEdge = 0.01f;
            _bottomEdge = 0.01f;
            _topEdge = 0.01f;

            mainCamera.transform.position = new Vector3(0, 0, -10);
        }

        /// <summary>
        /// Adds the change in finger distance since the last frame, times OrthoZoomSpeed and frame
        /// time, to the size, so fingers moving together zoom out. A step that would reach _maxSize
        /// or fall below _minSize is dropped whole, and a perspective camera is left untouched.
        /// </summary>
        void Resize()
        {
            Touch touchOne = Input.GetTouch(0);
            Touch touchTwo = Input.GetTouch(1);

            Vector2 touchOnePrevPos = touchOne.position - touchOne.deltaPosition;
            Vector2 touchTwoPrevPos = touchTwo.position - touchTwo.deltaPosition;

            float prevTouchDeltaMag = (touchOnePrevPos - touchTwoPrevPos).magnitude;
            float touchDeltaMag = (touchOne.position - touchTwo.position).magnitude;

            float detlaMagDiff = prevTouchDeltaMag - touchDeltaMag;

            if (mainCamera.orthographic)
            {
                if(mainCamera.orthographicSize + detlaMagDiff * OrthoZoomSpeed * Time.deltaTime < _maxSize
                    && mainCamera.orthographicSize + detlaMagDiff * OrthoZoomSpeed * Time.deltaTime >= _minSize)
                {
                    mainCamera.orthographicSize = Mathf.Max(mainCamera.orthographicSize, 0.1f);
                    mainCamera.orthographicSize += detlaMagDiff * OrthoZoomSpeed * Time.deltaTime;

                    // Each limit is its maximum times (1 - t), where t = (size - min) / (max -
                    // min). With max 4, min 0.12 and size 2.06, t = 0.5, so a right maximum of 2
                    // gives a limit of 1. At full zoom-out every limit is 0.
                    _leftEdge = _leftMax - (_leftMax*((mainCamera.orthographicSize - _minSize) / (_maxSize - _minSize)));
                    _rightEdge = _rightMax - (_rightMax * ((mainCamera.orthographicSize - _minSize) / (_maxSize - _minSize)));
                    _topEdge = _topMax - (_topMax * ((mainCamera.orthographicSize - _minSize) / (_maxSize - _minSize)));
                    _bottomEdge = _bottomMax - (_bottomMax * ((mainCamera.orthographicSize - _minSize) / (_maxSize - _minSize)));

                    // Zooming out shrinks the limits, so the camera is pulled back inside them on
                    // each axis.
                    if (mainCamera.transform.position.x > _rightEdge)
                    {
                        mainCamera.transform.position = new Vector3(_rightEdge, mainCamera.transform.position.y, mainCamera.transform.position.z);
                    }

                    if (mainCamera.transform.position.x < _leftEdge)
                    {
                        mainCamera.transform.position = new Vector3(_leftEdge, mainCamera.transform.position.y, mainCamera.transform.position.z);
                    }

                    if (mainCamera.transform.position.y > _topEdge)
                    {
                        mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, _topEdge, mainCamera.transform.position.z);
                    }

                    if (mainCamera.transform.position.y < _bottomEdge)
                    {
                        mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, _bottomEdge, mainCamera.transform.position.z);
                    }


                    // _isShowing limits the event and the speed change to one per crossing. Pan
                    // speed is halved when zoomed in and doubled when zoomed back out, and it
                    // changes only while a handler is attached.
                    if (mainCamera.orthographicSize > _edgeSize)
                    {
                        if (_isShowing)
                        {
                            if (OnSizeEdgePassed != null)
                            {
                                OnSizeEdgePassed(false);
                                _isShowing = false;
                                CameraSpeed *=2;
                            }
                        }
                    }
                    else
                    {
                        if (!_isShowing)
                        {
                            if (OnSizeEdgePassed != null)
                            {
                                OnSizeEdgePassed(true);
                                _isShowing = true;
                                CameraSpeed /=2;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Touches whose ray from the UI camera hits a collider tagged 2D_UI within 1000 units are
        /// left to the interface.
        /// </summary>
        void MoveCamera()
        {
            Ray ray;
            RaycastHit hit;
            ray = UICamera.currentCamera.ScreenPointToRay(Input.GetTouch(0).position);

            if (Physics.Raycast(ray, out hit, 1000f) && hit.collider.tag == "2D_UI") return;

            Vector2 touchDelta = Input.GetTouch(0).deltaPosition;

            Vector3 oldPosition = mainCamera.transform.position;
            mainCamera.transform.Translate(-touchDelta.x * CameraSpeed * Time.deltaTime, -touchDelta.y * CameraSpeed * Time.deltaTime, 0);

            // Each axis that leaves its limits is reverted separately, so the camera can still
            // slide along an edge on the other axis.
            if (mainCamera.transform.position.x > _rightEdge || mainCamera.transform.position.x < _leftEdge)
            {
                mainCamera.transform.position = new Vector3(oldPosition.x, mainCamera.transform.position.y, mainCamera.transform.position.z);
            }
            if (mainCamera.transform.position.y > _topEdge || mainCamera.transform.position.y < _bottomEdge)
            {
                mainCamera.transform.position = new Vector3(mainCamera.transform.position.x, oldPosition.y, mainCamera.transform.position.z);
            }
        }
    }
}
