/*
 * Builds a column of blank, transparent horizontal strip sprites for a picture, one per block row,
 * and lays them out under a parent transform together with a grid and, in the coroutine form, a
 * background. Both CutIEnumerator and Cut fill a shared empty texture, give each row its own copy
 * and fit its collider. They then place the rows either stacked or, in sequin mode,
 * half-overlapping and staggered. They store strip and block sizes in world units for the three
 * getters, so the getters only mean something after one of the two methods has run.
 */
namespace TortaVo
{
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	
	public class Cutter
	{
		/// <summary>
		/// Strip height in world units; in sequin mode it is half the sprite height, matching the
		/// vertical step between rows.
		/// </summary>
		private float _coordSpriteHeight;

		private float _coordSpriteWidth;

		/// <summary>
		/// Width of one block in world units: strip width divided by the blocks per strip, e.g.
		/// divided by 9 in sequin mode when 10 were passed.
		/// </summary>
		private float _coordBlockWidth;

		public int fixedWidth;

		public int fixedHeight;

		/// <summary>
		/// Anchor handed to the grid: half a strip width left of the parent, above the first row,
		/// and offset by +0.5 in z.
		/// </summary>
		private Vector3 _topLeftPoint;

		public SpriteRenderer[] HorizontalSprites;

		public Texture2D emptyTexture;

		public delegate void LoadPictureCut(float val);

		/// <summary>
		/// Static, so subscribers receive progress from every Cutter; only the coroutine raises it.
		/// </summary>
		public static event LoadPictureCut OnCutPart;


		/// <summary>
		/// Coroutine form: spreads row creation over frames, reports progress, and also sizes and
		/// shows the background; the BlockCountX decrement stays local, unlike in Cut.
		/// </summary>
		public IEnumerator CutIEnumerator(GameObject[] sprites, Transform sortingObject, bool sequin, GameObject grid,
			int fixedBlockWidth, int fixedBlockHeight, int BlockCountX, int BlockCountY, SpriteRenderer background)
		{
			fixedHeight = fixedBlockHeight * BlockCountY;
			fixedWidth = fixedBlockWidth * BlockCountX;
			if (sequin)
			{
				// Sequin strips are one block narrower, e.g. 10 blocks of 8 px give a 72 px strip.
				fixedWidth = fixedWidth - fixedBlockWidth;
			}

			// The block width used later divides by the blocks a strip holds, one fewer in sequin
			// mode.
			if (sequin)
				BlockCountX--;
			HorizontalSprites = new SpriteRenderer[BlockCountY];
			emptyTexture = new Texture2D(fixedWidth, fixedBlockHeight);
			// Template texture one strip wide and one block tall; every pixel becomes white with
			// zero alpha, so new strips start fully transparent.
			var fillPixel = emptyTexture.GetPixels();
			for (var i = 0; i < fillPixel.Length; i++)
			{
				fillPixel[i] = Color.white;
				fillPixel[i].a = 0;
			}

			emptyTexture.SetPixels(fillPixel);
			emptyTexture.Apply();
			// Progress per report: reports happen at rows 0, 10, 20 and so on, so 50 rows give
			// 0.04 five times, 0.2 in total.
			float amount = 0.2f / (BlockCountY / 10f);
			for (var i = 0; i < BlockCountY; i++)
			{
				HorizontalSprites[i] = sprites[i].GetComponent<SpriteRenderer>();
				// Rows are indexed bottom-up: with 5 rows the first gets 4 and the last 0.
				sprites[i].GetComponent<SpriteCell>().SpriteIndex = BlockCountY - i - 1;
				HorizontalSprites[i].sprite = null;
				var newTex = new Texture2D(fixedWidth, fixedBlockHeight);
				newTex.filterMode = FilterMode.Point;
				// Each row gets its own copy of the template, so no two rows share a texture.
				Graphics.CopyTexture(emptyTexture, newTex);
				HorizontalSprites[i].sprite = Sprite.Create(newTex,
					new Rect(0f, 0f, fixedWidth, fixedBlockHeight), new Vector2(0.5f, 0.5f), 100f);
				HorizontalSprites[i].sprite.texture.Apply();
				HorizontalSprites[i].gameObject.transform.parent = sortingObject;
				var col = sprites[i].GetComponent<BoxCollider>();
				if (sequin)
				{
					// Sequin rows overlap by half, so the collider covers half the height and sits
					// a fifth of the height below the centre.
					col.size = new Vector3(HorizontalSprites[i].size.x, HorizontalSprites[i].size.y / 2);
					col.center = new Vector3(0f, -HorizontalSprites[i].size.y / 5);
				}
				else
				{
					col.size = new Vector3(HorizontalSprites[i].size.x, HorizontalSprites[i].size.y);
				}
				if (i % 10 == 0)
				{
					if(OnCutPart!=null)
					OnCutPart(amount);
					// Pausing after every tenth row lets frames render and progress show during
					// long builds.
					yield return new WaitForSeconds(0.01f);
				}
			}

			_coordSpriteHeight = HorizontalSprites[0].size.y;
			if (sequin)
			{
				_coordSpriteHeight = _coordSpriteHeight / 2;
			}

			_coordSpriteWidth = HorizontalSprites[0].size.x;
			_coordBlockWidth = _coordSpriteWidth / BlockCountX;

			// fixedBlockHeight / scale equals the sprite height in units, so the offsets below
			// step rows down by one sprite height, or half of it in sequin mode.
			float scale = fixedBlockHeight / HorizontalSprites[0].size.y;
			if (sequin)
			{
				for (var i = 0; i < BlockCountY; i++)
				{
					// Odd sequin rows shift right by half a block, staggering alternate rows.
					if (i % 2 == 0)
					{
						HorizontalSprites[i].transform.localPosition =
							new Vector3(0f, -(float)fixedBlockHeight * i / scale / 2,
								1f);
					}
					else
					{
						HorizontalSprites[i].transform.localPosition =
							new Vector3(fixedBlockWidth / 2 / scale,
								-(float)fixedBlockHeight * i / scale / 2,
								1f);
					}
				}
			}
			else
			{
				for (var i = 0; i < BlockCountY; i++)
				{
					HorizontalSprites[i].transform.localPosition = new Vector3(0f, -(float)fixedBlockHeight * i / scale, 1f);
				}
			}

			// BlockCountY / 2 is integer division, so 7 rows lift the parent by 3 row heights.
			sortingObject.position = new Vector3(0f, _coordSpriteHeight * (BlockCountY / 2));
			_topLeftPoint = sortingObject.transform.position - new Vector3(_coordSpriteWidth / 2, -(_coordSpriteHeight),
				                -0.5f);
			if (sequin)
			{
				grid.GetComponent<SpriteRenderer>().size =
					new Vector3(_coordSpriteWidth + _coordSpriteWidth / BlockCountX / 2,
						(_coordSpriteHeight * BlockCountY) + (_coordSpriteHeight * 2));
				_topLeftPoint = sortingObject.transform.position - new Vector3(_coordSpriteWidth / 2, -(_coordSpriteHeight),
					-0.5f);
			}
			else
			{
				grid.GetComponent<SpriteRenderer>().size = new Vector3(_coordSpriteWidth * 40,
					_coordSpriteHeight * BlockCountY * 40);
				// Without sequin, the first row's top edge is half a sprite above its centre, so
				// the anchor rises only half a height.
				_topLeftPoint = sortingObject.transform.position - new Vector3(_coordSpriteWidth / 2, -(_coordSpriteHeight / 2),
					-0.5f);
			}
			grid.transform.position = _topLeftPoint;
			// The background is half a block wider to cover the staggered rows and two row steps
			// taller; z 10 puts it at a greater depth than the rows at z 1.
			background.size = new Vector3(_coordSpriteWidth + _coordSpriteWidth / BlockCountX / 2,
				(_coordSpriteHeight * BlockCountY) + (_coordSpriteHeight * 2));
			background.transform.position = new Vector3(0, 0, 10);
			background.gameObject.SetActive(true);
			yield return null;
		}

		/// <summary>
		/// Synchronous form: builds every row in one call, raises no progress and leaves the
		/// background alone; BlockCountX is passed by ref so the caller sees the sequin-reduced
		/// count, and the filled renderers are returned.
		/// </summary>
		public SpriteRenderer[] Cut(GameObject[] sprites, ref Transform sortingObject, bool sequin, GameObject grid,
			int fixedBlockWidth, int fixedBlockHeight, ref int BlockCountX, ref int BlockCountY)
		{
			fixedHeight = fixedBlockHeight * BlockCountY;
			fixedWidth = fixedBlockWidth * BlockCountX;
			if (sequin)
			{
				fixedWidth = fixedWidth - fixedBlockWidth;
				BlockCountX = BlockCountX - 1;
			}
			HorizontalSprites = new SpriteRenderer[BlockCountY];
			emptyTexture = new Texture2D(fixedWidth, fixedBlockHeight);
			var fillPixel = emptyTexture.GetPixels();
			for (var i = 0; i < fillPixel.Length; i++)
			{
				fillPixel[i] = Color.white;
				fillPixel[i].a = 0;
			}
			emptyTexture.SetPixels(fillPixel);
			emptyTexture.Apply();
			for (var i = 0; i < BlockCountY; i++)
			{
				HorizontalSprites[i] = sprites[i].GetComponent<SpriteRenderer>();
				sprites[i].GetComponent<SpriteCell>().SpriteIndex = BlockCountY - i - 1;
				HorizontalSprites[i].sprite = null;
				var newTex = new Texture2D(fixedWidth, fixedBlockHeight);
				Graphics.CopyTexture(emptyTexture, newTex);
				HorizontalSprites[i].sprite = Sprite.Create(newTex, new Rect(0f, 0f, fixedWidth, fixedBlockHeight), new Vector2(0.5f, 0.5f), 100f);
				HorizontalSprites[i].sprite.texture.Apply();
				HorizontalSprites[i].gameObject.transform.parent = sortingObject;
				var col = sprites[i].GetComponent<BoxCollider>();
				if (sequin)
				{
					col.size = new Vector3(HorizontalSprites[i].size.x, HorizontalSprites[i].size.y / 2);
					col.center = new Vector3(0f, -HorizontalSprites[i].size.y / 5);
				}
				else
				{
					col.size = new Vector3(HorizontalSprites[i].size.x, HorizontalSprites[i].size.y);
				}
			}
			fillPixel = null;
			_coordSpriteHeight = HorizontalSprites[0].size.y;
			if (sequin)
			{
				_coordSpriteHeight = _coordSpriteHeight / 2;
			}
			_coordSpriteWidth = HorizontalSprites[0].size.x;
			_coordBlockWidth = _coordSpriteWidth / BlockCountX;

			float scale = fixedBlockHeight / HorizontalSprites[0].size.y;
			if (sequin)
			{
				for (var i = 0; i < BlockCountY; i++)
				{
					if (i % 2 == 0)
					{
						HorizontalSprites[i].transform.localPosition =
							new Vector3(0f, -(float) fixedBlockHeight * i / scale / 2,
								1f);
					}
					else
					{
						HorizontalSprites[i].transform.localPosition =
							new Vector3(fixedBlockWidth / 2 / scale,
								-(float) fixedBlockHeight * i / scale / 2,
								1f);
					}
				}
			}
			else
			{
				for (var i = 0; i < BlockCountY; i++)
				{
					HorizontalSprites[i].transform.localPosition = new Vector3(0f, -(float)fixedBlockHeight * i / scale, 1f);
				}
			}
			sortingObject.position = new Vector3(0f, _coordSpriteHeight * (BlockCountY / 2));
			_topLeftPoint = sortingObject.transform.position - new Vector3(_coordSpriteWidth / 2, -(_coordSpriteHeight),
				                -0.5f);

			if (sequin)
			{
				grid.GetComponent<SpriteRenderer>().size =
					new Vector3((_coordSpriteWidth) + (_coordSpriteWidth / BlockCountX) / 2,
						_coordSpriteHeight * BlockCountY + _coordSpriteHeight * 2);
			}
			else
			{
				grid.GetComponent<SpriteRenderer>().size =
					new Vector3(_coordSpriteWidth * 40,
						_coordSpriteHeight * BlockCountY * 40);
			}

			grid.transform.position = _topLeftPoint;

			return HorizontalSprites;
		}

		/// <summary>
		/// These getters return zero until Cut or CutIEnumerator has run, and after that the values
		/// from the latest run.
		/// </summary>
		public float GetSpriteHeightInCoordinates()
		{
			return _coordSpriteHeight;
		}

		public float GetSpriteWidthInCoordinates()
		{
			return _coordSpriteWidth;
		}

		public float GetBlockWidthInCoordinates()
		{
			return _coordBlockWidth;
		}
	}

}
