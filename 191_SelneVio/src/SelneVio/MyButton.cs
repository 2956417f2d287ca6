/*
 * Button that shows NormalImage as its background and swaps to HoverImage while the pointer is
 * over it. Setting NormalImage also sets the background at once. The swap on enter and the restore
 * on leave happen only when a hover image is set, and leaving restores whatever NormalImage holds,
 * even null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace SelneVio {

    public class MyButton : Button
    {

        private Image _hoverImage;
        private Image _normalImage;

        public Image HoverImage
        {
            get {
                return this._hoverImage;
            }
            set {
                this._hoverImage = value;
            }
        }

        public Image NormalImage
        {
            get {
                return this._normalImage;
            }

            set {
                this._normalImage = value;
                this.BackgroundImage = value;
            }
        }

        protected override void OnMouseEnter(EventArgs e){
            if (this._hoverImage != null) {
                this.BackgroundImage = this._hoverImage;
            }
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e){
            if (this._hoverImage != null) {
                this.BackgroundImage = this._normalImage;
            }
            base.OnMouseLeave(e);
        }

    }

}
