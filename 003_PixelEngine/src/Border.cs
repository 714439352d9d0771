using Microsoft.Xna.Framework;

namespace PixelEngine
{
    /// <summary>
    /// A border that decorates a UIElement.
    /// </summary>
    public class Border : UIElementWrapper
    {
        /// <summary>
        /// Our border color and thickness
        /// </summary>
        private PixColor borderColor;
        private float borderThickness;
        
        /// <summary>
        /// Store the border rects.
        /// </summary>
        Rectangle top;
        Rectangle bottom;
        Rectangle right;
        Rectangle left;

        /// <summary>
        /// Property wrapper for border color.
        /// </summary>
        public PixColor BorderColor
        {
            get { return borderColor; }
            set { borderColor = value; }
        }

        /// <summary>
        /// Property wrapper for border thickness, also updates content padding 
        /// for  child UIElement.
        /// </summary>
        public float BorderThickness
        {
            get { return borderThickness; }
            set
            {
                borderThickness = value;
                // The thickness is used as the wrap size on all four sides, so the child is inset
                // by it. Thickness 4 leaves the child 8 smaller in width and height.
                leftWrapWidth = rightWrapWidth = topWrapHeight = bottomWrapHeight = borderThickness;
            }
        }

        /// <summary>
        /// Construct a Border that stretches in both directions.
        /// </summary>
        public Border()
        {
            // Only this constructor stretches. The colour and thickness constructor does not chain
            // here and keeps the base alignment.
            HorizontalAlignment = EHorizontalAlignment.Stretch;
            VerticalAlignment = EVerticalAlignment.Stretch;
        }

        /// <summary>
        /// Construct border with a specific margin color and width.
        /// </summary>
        /// <param name="borderColor"></param>
        /// <param name="borderThickness"></param>
        public Border(PixColor borderColor, float borderThickness)
        {
            this.borderColor = borderColor;
            // This assigns the property rather than the field, so the wrap sizes are set too.
            this.BorderThickness = borderThickness;
        }

        /// <summary>
        /// Each time the layout updates, update all margin geometry.
        /// </summary>
        public override void UpdateContentLayout()
        {
 	        base.UpdateContentLayout();
            // The edges are truncated to int. Top and bottom span the full width, and left and
            // right span the full height, so they overlap at the corners. Content at (10,20) sized
            // 100x50 with thickness 4 puts the bottom edge at y 66 and the right edge at x 106.
            top = new Rectangle((int)ContentLayout.Offset.X, (int)ContentLayout.Offset.Y, (int)ContentLayout.Width, (int)borderThickness);
            bottom = new Rectangle((int)ContentLayout.Offset.X, (int)(ContentLayout.Offset.Y + ContentLayout.Height - borderThickness), (int)ContentLayout.Width, (int)borderThickness);
            left = new Rectangle((int)ContentLayout.Offset.X, (int)ContentLayout.Offset.Y, (int)borderThickness, (int)ContentLayout.Height);
            right = new Rectangle((int)(ContentLayout.Offset.X + ContentLayout.Width - borderThickness), (int)ContentLayout.Offset.Y, (int)borderThickness, (int)ContentLayout.Height);
        }

        /// <summary>
        /// Draw the borders.
        /// </summary>
        protected override void DrawContents()
        {
            // The border colour is scaled by both the inherited alpha and the border's own alpha.
            PixColor c = borderColor * contentLayout.Alpha * alpha;
            float depth = 0.5f;

            PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, depth, ref top, c);
            PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, depth, ref bottom, c);
            PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, depth, ref left, c);
            PixGame.Instance.UIScene.DrawImageAbsolute(PixGame.Instance.SingleWhitePixelImage, depth, ref right, c);

            // The wrapped child is drawn after the four edges.
            base.DrawContents();
        }
    }
}
