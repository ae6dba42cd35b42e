using Android.Animation;
using Android.Widget;

namespace VELLATIA.Android.UILogic.Animations
{
    /// <summary>
    /// Gives the layout the width in pixels that an int ValueAnimator reaches on each frame.
    /// </summary>
    public class WidthAnimatorUpdateListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        private readonly LinearLayout _linearLayout;

        public WidthAnimatorUpdateListener(LinearLayout linearLayout)
        {
            _linearLayout = linearLayout;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            _linearLayout.LayoutParameters.Width = (int)animation.AnimatedValue;
            _linearLayout.RequestLayout();
        }
    }
}
