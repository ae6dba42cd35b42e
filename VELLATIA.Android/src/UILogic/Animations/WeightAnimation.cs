using Android.Views;
using Android.Views.Animations;
using Android.Widget;

namespace VELLATIA.Android.UILogic.Animations
{
    /// <summary>
    /// Moves a view's layout weight from one value to another over the animation's time. The view
    /// must sit directly in a LinearLayout, whose layout params carry the weight.
    /// </summary>
    public class WeightAnimation : Animation
    {
        private readonly View _view;
        private readonly float _fromWeight;
        private readonly float _toWeight;

        public WeightAnimation(View view, float fromWeight, float toWeight)
        {
            _view = view;
            _fromWeight = fromWeight;
            _toWeight = toWeight;
        }

        /// <summary>
        /// interpolatedTime runs from 0 to 1; at 1 the weight is toWeight.
        /// </summary>
        protected override void ApplyTransformation(float interpolatedTime, Transformation t)
        {
            ((LinearLayout.LayoutParams)_view.LayoutParameters).Weight = _fromWeight + (_toWeight - _fromWeight) * interpolatedTime;
            _view.RequestLayout();
        }
    }
}
