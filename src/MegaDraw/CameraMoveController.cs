/*
 * Turns touch input into orthographic camera zoom and panning, and only while the main controller
 * reports a game in progress. Two touches pinch-zoom and one moving touch pans. Limits come from
 * SetEdges, which also resets the camera to fully zoomed out at the origin. Subscribers are
 * notified after each accepted zoom or move.
 */
using UnityEngine;

namespace MegaDraw
{
	public class CameraMoveController : MonoBehaviour
	{
		[Header("Main Controller")]
		public MainController mc;
		public Camera mainCamera;

		[Header("Multiplier Ortho Zoom")]
		public float multiplierZoomMin = 0.5f;
		public float multiplierZoomMax = 2f;

		public float PerspectiveZoomSpeed;
		public float OrthoZoomSpeed;
		public float CameraSpeed;
		public float _maxSize;
		public float _minSize;
		public float _edgeSize;
		public float _leftEdge;
		public float _rightEdge;
		public float _topEdge;
		public float _bottomEdge;
		/// <summary>
		/// While true, it blocks both zoom and pan.
		/// </summary>
		private bool _hold = false;

		[Header("Editor Speed Move")]
		public float panSpeed = 4.0f;
		private Vector3 mouseOrigin;
		private bool isPanning;

		public delegate void ChangeOrthoZoom(float _orthoSize);
		public event ChangeOrthoZoom OnChangeOrthoZoom;

		public delegate void CameraMove();
		public event CameraMove OnCameraMove;

		private Touch touchZero;
		private Touch touchOne;
		private Vector2 touchZeroPrevPos;
		private Vector2 touchOnePrevPos;
		private float prevTouchDeltaMag;
		private float touchDeltaMag;
		private float deltaMagnitudeDiff;
		private float zoom01;
		private float multiplier;
		private float newOrthographicSize;
		private Ray ray;
		private RaycastHit hit;
		private Vector2 touchDeltaPosition;
		private Vector3 cameraPos;
		private float cameraSpeedMultiplier;

		private void Awake()
		{
			_hold = false;
		}

		// Update is called once per frame
		void Update()
		{
			if(!mc.isGame)
			{
				return;
			}
			if (Input.touchCount == 2 && !_hold)
			{
				Resize();
			}
			else if (Input.touchCount == 1)
			{
				if (Input.GetTouch(0).phase == TouchPhase.Moved && !_hold)
				{
					MoveCamera();
				}
			}
		}

		private void SetHold(bool state)
		{
			_hold = state;
		}

		public void SetMinOrthoSize(float size)
		{
			// The incoming size is halved before it is stored as the lower zoom limit.
			_minSize = size / 2.0f;
		}

		public void SetMaxOrthoSize(float size)
		{
			// A maximum that is not above the current minimum is ignored entirely.
			if (size > _minSize)
			{
				mainCamera.orthographicSize = size;
				_maxSize = size;
			}
		}

		public void SetEdges(float left, float right, float top, float bottom)
		{
			_leftEdge = left;
			_rightEdge = right;
			_topEdge = top / 2.0f;
			_bottomEdge = bottom / 2.0f;
			// The top and bottom values are halved. The maximum size is the larger of the vertical
			// span and the horizontal span, and the minimum is fixed at 6.
			_maxSize = _topEdge - _bottomEdge;
			if (right - left > _maxSize) _maxSize = right - left;
			_minSize = 6;
			_edgeSize = (_maxSize - _minSize) / 10.0f + _minSize;
			mainCamera.orthographicSize = _maxSize;
			mainCamera.transform.position = new Vector3(0, 0, -10);
		}

		private void Resize()
		{
			touchZero = Input.GetTouch(0);
			touchOne = Input.GetTouch(1);

			// Frames where a finger starts, lifts or is cancelled are skipped, because their delta
			// positions would produce a jump.
			if (touchZero.phase == TouchPhase.Began || touchOne.phase == TouchPhase.Began)
				return;

			if (touchZero.phase == TouchPhase.Canceled || touchOne.phase == TouchPhase.Canceled)
				return;

			if (touchZero.phase == TouchPhase.Ended || touchOne.phase == TouchPhase.Ended)
				return;

			if (touchZero.phase == TouchPhase.Stationary && touchOne.phase == TouchPhase.Stationary)
				return;

			touchZeroPrevPos = touchZero.position - touchZero.deltaPosition;
			touchOnePrevPos = touchOne.position - touchOne.deltaPosition;

			prevTouchDeltaMag = (touchZeroPrevPos - touchOnePrevPos).magnitude;
			touchDeltaMag = (touchZero.position - touchOne.position).magnitude;

			// This is positive when the fingers move together, which grows the orthographic size
			// and zooms out.
			deltaMagnitudeDiff = prevTouchDeltaMag - touchDeltaMag;

			if (mainCamera.orthographic)
			{
				// Zoom speed scales with how far out the camera is. For example, with min 6, max
				// 16 and size 11, zoom01 is 0.5 and the multiplier is 1.25.
				zoom01 = (mainCamera.orthographicSize - _minSize) / (_maxSize - _minSize);
				multiplier = Mathf.Lerp(multiplierZoomMin, multiplierZoomMax, zoom01);

				newOrthographicSize = mainCamera.orthographicSize
					+ deltaMagnitudeDiff * OrthoZoomSpeed * multiplier * Time.deltaTime;

				// A step that would leave the range is dropped rather than clamped, so the camera
				// can stop short of either limit.
				if (newOrthographicSize < _maxSize && newOrthographicSize >= _minSize)
				{
					mainCamera.orthographicSize = newOrthographicSize;
					if (OnChangeOrthoZoom != null)
					{
						OnChangeOrthoZoom(mainCamera.orthographicSize);
					}
				}
			}
		}

		private void MoveCamera()
		{
			// Panning is skipped when the touch ray hits a collider tagged 2D_UI within 1000
			// units.
			ray = UICamera.currentCamera.ScreenPointToRay(Input.GetTouch(0).position);

			if(Physics.Raycast(ray, out hit, 1000))
			{
				if(hit.collider.tag == "2D_UI")
				{
					Debug.Log("Hit UI");
					return;
				}
			}

			touchDeltaPosition = Input.GetTouch(0).deltaPosition;

			cameraPos = mainCamera.transform.position;
			// The pan speed grows with zoom level, between 1x and 10x the orthographic size
			// factor.
			cameraSpeedMultiplier = Mathf.Clamp(mainCamera.orthographicSize, 1, 10);

			mainCamera.transform.Translate(-touchDeltaPosition.x * CameraSpeed * cameraSpeedMultiplier * Time.deltaTime, -touchDeltaPosition.y * CameraSpeed * cameraSpeedMultiplier * Time.deltaTime, 0);

			// A step that leaves the edge box is undone as a whole, so no move event fires for it.
			if (mainCamera.transform.position.x > _rightEdge
				|| mainCamera.transform.position.x < _leftEdge
				|| mainCamera.transform.position.y > _topEdge
				|| mainCamera.transform.position.y < _bottomEdge)
			{
				mainCamera.transform.position = cameraPos;
				return;
			}
			if(OnCameraMove != null)
			{
				OnCameraMove();
			}
		}
	}
}
