/*
 * Tracks the selected palette entry, moving its marker object on each accepted click and
 * announcing the change through a static event. It listens for palette clicks and for reset and
 * colour-done notifications only while the component is enabled.
 */
using UnityEngine;

namespace TortaVo
{
	public class PaletteController : MonoBehaviour
	{
		private PaletteSprite _currentPaletteSprite;

		public delegate void ChangeColor();
		public static event ChangeColor OnCurrentColorChange;

		private void OnEnable()
		{
			PaletteSprite.OnPaletteClick += SetCurrentColor;
			PictureImporter.OnReset += ResetPalette;
			PictureImporter.OnColorDone += DisableColor;
		}

		private void OnDisable()
		{
			PaletteSprite.OnPaletteClick -= SetCurrentColor;
			PictureImporter.OnReset -= ResetPalette;
			PictureImporter.OnColorDone -= DisableColor;
		}

		public PaletteSprite GetCurrentColor()
		{
			return _currentPaletteSprite;
		}

		/// <summary>
		/// -2 means no colour is selected.
		/// </summary>
		public int GetCurrentColorIndex()
		{
			if (_currentPaletteSprite != null)
			{
				return _currentPaletteSprite.index;
			}
			return -2;
		}

		public void SetCurrentColor(PaletteSprite color)
		{
			// A click is accepted only while colour counts exist and the clicked entry still has
			// some left; the marker then moves from the old selection to the new one.
			if (GameManager.instance.ColorsLeft.Length > 0 && GameManager.instance.ColorsLeft[color.index] != 0)
			{
				if (_currentPaletteSprite != null)
				{
					_currentPaletteSprite.Current.SetActive(false);
				}
				_currentPaletteSprite = color;
				if (_currentPaletteSprite != null)
				{
					_currentPaletteSprite.Current.SetActive(true);
				}
				if(OnCurrentColorChange!=null)
				OnCurrentColorChange();
			}
		}
		void ResetPalette()
		{
			_currentPaletteSprite = null;
		}

		/// <summary>
		/// Relies on a selection existing; swaps the entry's label for its done marker.
		/// </summary>
		void DisableColor()
		{
			_currentPaletteSprite.done.SetActive(true);
			_currentPaletteSprite.label.SetActive(false);
		}
	}
}
