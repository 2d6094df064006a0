/*
 * Places a marker for another player on a pixel of a sprite part and shows that player's nickname,
 * flag and skin from a PPInfo record.
 */
using UnityEngine;

namespace MegaDraw
{
    public class PixelPlayerItem : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        public Vector3 offset;

        public TextMesh nickNameLabel;
        public SpriteRenderer spriteFlag;
        public SpriteRenderer spriteSkin;

        void Awake()
        {
            mc = MainController.Instance;
        }

        public void Init(int _spriteIndex, PPInfo _ppInfo)
        {
            // Parenting to the part makes localPosition relative to the part's centre.
            transform.SetParent(mc.sprites[_spriteIndex].transform);

            // PI is a cell index in a 64-wide grid, column PI % 64 and row PI / 64 by integer
            // division. After centring on 32, scaling by 0.01 and flipping y, PI = 100 gives
            // column 36, row 1 and local (0.04, 0.31) before the offset.
            float _x = _ppInfo.PI % 64;
            float _y = _ppInfo.PI / 64;

            _x -= 32;
            _y -= 32;

            _x /= 100f;
            _y /= -100f;

            transform.localPosition = new Vector3(_x, _y, 0) + offset;

            SetNickName(_ppInfo.NN);
            SetFlag(_ppInfo.C);
            SetSkin(_ppInfo.S);
        }

        void SetNickName(string _nickName)
        {
            nickNameLabel.text = _nickName;
        }

        void SetFlag(int _flagIndex)
        {
            spriteFlag.sprite = mc.flagSelectController.GetSpriteFlag(_flagIndex);
        }

        void SetSkin(int _skinIndex)
        {
            spriteSkin.sprite = mc.skinsController.GetSpriteSkin(_skinIndex);
        }

    }
}
