/*
 * A friend entry in a social list. Set fills its photo, name and id, and Ask stores this panel in
 * a static slot. Confirm, called on any panel, raises the static onFriendSendAsk with the stored
 * panel's id, name and sprite; it does nothing until Ask has run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Garnotor.VK.Utils
{
    public class MySocialFriendPanel : MonoBehaviour 
    {
        public static Action<string, string, Sprite> onFriendSendAsk;
        public static MySocialFriendPanel FriendToConfirm;

        [SerializeField] private Image imgPhoto;
        [SerializeField] private Text txtName;

        private string id;

        public void Set(Texture2D tex, string name, string social_id)
        {
            if (tex != null)
            {
                // Only the texture's lower-left 100 by 100 pixels are used, pivoted at the centre;
                // a null texture keeps the current sprite.
                imgPhoto.sprite = Sprite.Create(tex, new Rect(0, 0, 100, 100), Vector2.one * .5f);
            }

            txtName.text = name;
            id = social_id;
        }

        public void SetPhoto(Texture2D tex)
        {
            if (tex != null)
            {
                if (imgPhoto != null)
                {
                    imgPhoto.sprite = Sprite.Create(tex, new Rect(0, 0, 100, 100), Vector2.one * .5f);
                }
            }
        }

        public void Ask()
        {
            FriendToConfirm = this;
        }

        public virtual void Confirm()
        {
            if (FriendToConfirm == null)
                return;

            if (onFriendSendAsk != null)
            {
                onFriendSendAsk(FriendToConfirm.id, FriendToConfirm.txtName.text, FriendToConfirm.imgPhoto.sprite);
            }
        }
    }
}
