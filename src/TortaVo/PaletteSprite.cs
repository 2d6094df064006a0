/*
 * Represents one palette entry with its colour, index and marker objects, turning clicks and drag
 * start or end into static events that components such as the palette controller subscribe to.
 */
using TortaVo;

namespace TortaVo
{
	using UnityEngine;

	public class PaletteSprite: MonoBehaviour
	{
		public Color Color;
		public GameObject Current;
		public GameObject label;
		public GameObject done;
		public int index;

		public delegate void PaletteAction(PaletteSprite color);
		public static event PaletteAction OnPaletteClick;

		public delegate void DragEvent(bool state);
		public static event DragEvent ChangeDragState;

		public void OnClick()
		{
			if (OnPaletteClick != null)
				OnPaletteClick(this);
		}

		public void DragStarted()
		{
			if (ChangeDragState != null)
				ChangeDragState(true);
		}

		public void DragEnd()
		{
			if (ChangeDragState != null)
				ChangeDragState(false);
		}
	}
}
