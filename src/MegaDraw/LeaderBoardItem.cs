/*
 * One leaderboard row that switches between a player view and an empty placeholder. SetData
 * switches to the player view and fills in the rank and nickname. It then looks up a flag sprite
 * by index through MainController and shows that sprite's asset name as the flag caption.
 */
using UnityEngine;

namespace MegaDraw
{
    public class LeaderBoardItem : MonoBehaviour
    {
        [Header("Main Controller")]
        public MainController mc;

        [Header("Types")]
        public LeaderBoardItem_Type type;

        [Header("Types UI")]
        public GameObject playerUI;
        public GameObject emptySpaceUI;

        [Header("UI")]
        public UILabel rankUI;
        public UILabel nickNameLabelUI;
        public UILabel flagName;
        public UI2DSprite flagSprite;

        public void SetData(int _rank, string _nickName, int _flagIndex)
        {
            SetType(LeaderBoardItem_Type.Player);

            rankUI.text = _rank + string.Empty;
            nickNameLabelUI.text = _nickName;
            flagSprite.sprite2D = mc.flagSelectController.GetSpriteFlag(_flagIndex);

            flagName.text = flagSprite.sprite2D.name;
        }

        /// <summary>
        /// Each view is active only for its own type, so any other type value hides both views.
        /// </summary>
        public void SetType(LeaderBoardItem_Type _type)
        {
            type = _type;

            playerUI.SetActive(type == LeaderBoardItem_Type.Player);

            emptySpaceUI.SetActive(type == LeaderBoardItem_Type.EmptySpace);
        }
    }
}
