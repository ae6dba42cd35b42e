/*
 * Shows one measured value as a current-value line and an average bar, each sized against a
 * threshold line, together with an icon, the value as text, a unit and an exclamation mark. Both
 * value setters ask App.Locator's EcoDrivingControl view model for a height, given a fixed control
 * height of 100, the value and the threshold, and animate the view's layout weight to it. They
 * then compare the old and new value with the threshold plus half a percent. Only on a crossing do
 * they blend the view's colour between green and red; the current value also swaps the icon, and
 * the average also shows or hides the exclamation mark. Changing the threshold replays both stored
 * values so crossings against the new line are caught, and FullMode shows or hides the text and
 * narrows the current bar.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using VELLATIA.Android.UILogic.Animations;
using System;
using System.Text;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    public class EcoStandardBar : LinearLayout
    {
        ImageView _iconImageView;
        TextView _unitTextView;
        TextView _valueTextView;
        TextView _exclamationTextView;
        View _currentBarView;
        View _averageBarView;
        LinearLayout _currentBarLinearLayout;

        /// <summary>
        /// Icons for a current value above and below the threshold. Both are read from XML in
        /// Initialize, after the values have already been applied.
        /// </summary>
        Drawable _underLimitIcon;
        Drawable _overLimitIcon;


        /// <summary>
        /// Last applied values. The setters compare each new value with these to detect a crossing,
        /// so they are written only after that test.
        /// </summary>
        float _averageLineValue;
        float _currentValue;
        string _stringedCurrentValue;
        float _averageValue;

        /// <summary>
        /// The two colours the bar views blend between on a crossing, parsed once per instance.
        /// </summary>
        Color _red = Color.ParseColor("#ED1C24");
        Color _green = Color.ParseColor("#39B54A");

        protected EcoStandardBar(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EcoStandardBar(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public EcoStandardBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public EcoStandardBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public EcoStandardBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.EcoStandardBar, this, true);

            _iconImageView = FindViewById<ImageView>(Resource.Id.eco_bar_image_view);
            _unitTextView = FindViewById<TextView>(Resource.Id.eco_bar_rpm_unit);
            _valueTextView = FindViewById<TextView>(Resource.Id.eco_bar_rpm_number);

            _exclamationTextView = FindViewById<TextView>(Resource.Id.eco_bar_exclamation_mark);
            _currentBarView = FindViewById(Resource.Id.eco_bar_current_value_line);
            _averageBarView = FindViewById(Resource.Id.eco_bar_average_value_bar);
            _currentBarLinearLayout = FindViewById<LinearLayout>(Resource.Id.eco_bar_current_value_bar);

            TypedArray array = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.EcoStandardBar, 0, 0);

            try
            {
                // The threshold is applied first so the current and average values that follow are
                // judged against it. At this point both stored values are still 0.
                AverageLineValue = array.GetFloat(Resource.Styleable.EcoStandardBar_eco_standard_bar_average_line_value, 0);
                CurrentValue = array.GetFloat(Resource.Styleable.EcoStandardBar_eco_standard_bar_value, 0);
                StringedCurrentValue = array.GetString(Resource.Styleable.EcoStandardBar_eco_standard_bar_value_stringed);
                AverageValue = array.GetFloat(Resource.Styleable.EcoStandardBar_eco_standard_bar_average_value, 0);

                Unit = array.GetString(Resource.Styleable.EcoStandardBar_eco_standard_bar_value_unit);

                _overLimitIcon = array.GetDrawable(Resource.Styleable.EcoStandardBar_eco_standard_bar_icon_over_limit);
                _underLimitIcon = array.GetDrawable(Resource.Styleable.EcoStandardBar_eco_standard_bar_icon_under_limit);

                // The icon starts as the under-limit one whatever the initial value is, replacing
                // any icon the CurrentValue setter chose above.
                Icon = _underLimitIcon;

                // Full mode defaults to true, so without the attribute the value and unit fade in
                // and the current bar widens to 11 dp.
                FullMode = array.GetBoolean(Resource.Styleable.EcoStandardBar_eco_standard_bar_full_mode, true);
            }
            finally
            {
                array.Recycle();
            }
        }

        public float AverageLineValue
        {
            get
            {
                return _averageLineValue;
            }
            set
            {
                // The stored values are replaced by markers on the same side of the new line as
                // they were of the old one, so the setters below detect a crossing.
                float oldLimit = _averageLineValue + _averageLineValue / 200;
                // float.MinValue is the most negative float, so either marker lies clearly on one
                // side of any real threshold. Example: a line of 2000 gives a limit of 2010, so a
                // current value of 2050 becomes MaxValue. With a new line of 2100 (limit 2110),
                // replaying 2050 finds the marker above the limit and 2050 below it, so the bar
                // turns green and shows the under-limit icon.
                float current = _currentValue;
                float average = _averageValue;
                _currentValue = current > oldLimit ? float.MaxValue : float.MinValue;
                _averageValue = average > oldLimit ? float.MaxValue : float.MinValue;
                _averageLineValue = value;
                CurrentValue = current;
                AverageValue = average;
            }
        }

        public float CurrentValue
        {
            get
            {
                return _currentValue;
            }
            set
            {
                // The view model turns the value and threshold into a weight for a control height
                // of 100, and the line animates from its present weight to it over 1000 ms.
                int heightOfCurrentView = App.Locator.EcoDrivingControl.GetStatHeightByControlHeight(100, value, _averageLineValue);
                WeightAnimation getCurrentValueWeightAnimation = new WeightAnimation(_currentBarView, ((LayoutParams)_currentBarView.LayoutParameters).Weight, heightOfCurrentView) { Duration = 1000 };
            
                _currentBarView.StartAnimation(getCurrentValueWeightAnimation);

                // The tolerance is half a percent of the threshold. With a line of 2000 the limit
                // is 2010, and a value of exactly 2010 still counts as under.
                float errorCorrectionPrecent = _averageLineValue / 200;

                // Colour and icon change only when the value crosses the limit. A value that stays
                // on one side only resizes the line.
                if (value > (_averageLineValue + errorCorrectionPrecent) && _currentValue <= (_averageLineValue + errorCorrectionPrecent))
                {
                    Icon = _overLimitIcon;
                    
                    ObjectAnimator colorAnimation = ObjectAnimator.OfInt(_currentBarView, "backgroundColor", (int)_green, (int)_red);
                    colorAnimation.SetDuration(1000);
                    // ArgbEvaluator blends each colour channel separately. Plain integer steps
                    // between the two packed colours would pass through unrelated colours.
                    colorAnimation.SetEvaluator(new ArgbEvaluator());

                    colorAnimation.Start();
                }
                else if(_currentValue > (_averageLineValue + errorCorrectionPrecent) && value <= (_averageLineValue + errorCorrectionPrecent))
                {
                    Icon = _underLimitIcon;
                    
                    ObjectAnimator colorAnimation = ObjectAnimator.OfInt(_currentBarView, "backgroundColor", (int)_red, (int)_green);
                    colorAnimation.SetDuration(1000);
                    colorAnimation.SetEvaluator(new ArgbEvaluator());
                    colorAnimation.RepeatMode = ValueAnimatorRepeatMode.Reverse;

                    colorAnimation.Start();
                }

                // Stored last, because the crossing test above needs the previous value.
                _currentValue = value;
            }
        }

        public string StringedCurrentValue
        {
            get
            {
                return _stringedCurrentValue;
            }
            set
            {
                _valueTextView.Text = value;
                _stringedCurrentValue = value;
            }
        }

        public float AverageValue
        {
            get
            {
                return _averageValue;
            }
            set
            {
                // Same sizing as the current value, applied to the average bar.
                int heightOfAverageView = App.Locator.EcoDrivingControl.GetStatHeightByControlHeight(100, value, _averageLineValue);
                WeightAnimation getAverageValueWeightAnimation = new WeightAnimation(_averageBarView, ((LayoutParams)_averageBarView.LayoutParameters).Weight, heightOfAverageView) { Duration = 1000 };
                
                _averageBarView.StartAnimation(getAverageValueWeightAnimation);

                float errorCorrectionPrecent = _averageLineValue / 200;

                if (value > (_averageLineValue + errorCorrectionPrecent) && _averageValue <= (_averageLineValue + errorCorrectionPrecent))
                {
                    // Visibility is set only here. The downward crossing only fades the mark to
                    // alpha 0, and FillAfter keeps it transparent while it stays Visible.
                    _exclamationTextView.Visibility = ViewStates.Visible;
                    _exclamationTextView.StartAnimation(new AlphaAnimation(0, 1) { Duration = 500, FillAfter = true });

                    ObjectAnimator colorAnimation = ObjectAnimator.OfInt(_averageBarView, "backgroundColor", (int)_green, (int)_red);
                    colorAnimation.SetDuration(1000);
                    colorAnimation.SetEvaluator(new ArgbEvaluator());

                    colorAnimation.Start();
                }
                else if (_averageValue > (_averageLineValue + errorCorrectionPrecent) && value <= (_averageLineValue + errorCorrectionPrecent))
                {
                    _exclamationTextView.StartAnimation(new AlphaAnimation(1, 0) { Duration = 500, FillAfter = true });

                    ObjectAnimator colorAnimation = ObjectAnimator.OfInt(_averageBarView, "backgroundColor", (int)_red, (int)_green);
                    colorAnimation.SetDuration(1000);
                    colorAnimation.SetEvaluator(new ArgbEvaluator());
                    colorAnimation.RepeatMode = ValueAnimatorRepeatMode.Reverse;

                    colorAnimation.Start();
                }


                _averageValue = value;
            }
        }

        public string Unit
        {
            get
            {
                return _unitTextView.Text;
            }
            set
            {
                _unitTextView.Text = value;
            }
        }

        /// <summary>
        /// The getter reads only the current line, and its background must be a ColorDrawable or
        /// the cast throws. The setter paints both views.
        /// </summary>
        public Color Color
        {
            get
            {
                return ((ColorDrawable)_currentBarView.Background).Color;
            }
            set
            {
                _currentBarView.SetBackgroundColor(value);
                _averageBarView.SetBackgroundColor(value);
            }
        }

        public Drawable Icon
        {
            get
            {
                return _iconImageView.Drawable;
            }
            set
            {
                _iconImageView.SetBackgroundDrawable(value);
            }
        }

        public bool FullMode
        {
            get
            {
                return (_valueTextView.Alpha == 1);
            }
            set
            {
                Animation animation;

                if(value == false)
                {
                    // Hiding fades value and unit out over 250 ms, and FillAfter holds them hidden
                    // after the animation ends.
                    animation = new AlphaAnimation(1,0) { Duration = 250, FillAfter = true, Interpolator = new DecelerateInterpolator(2) };
                }
                else
                {
                    animation = new AlphaAnimation(0, 1) { Duration = 250, FillAfter = true, Interpolator = new AccelerateInterpolator(2) };
                }

                _valueTextView.StartAnimation(animation);
                _unitTextView.StartAnimation(animation);

                if (value == true)
                {
                    // 11 dp in pixels, e.g. 33 + 0.5 truncated to 33 px at density 3. Both
                    // animators start from the layout's MeasuredWidth, which is 0 before the first
                    // measure pass, so during Initialize the width grows from 0.
                    int currentWidth = (int)(11 * Context.Resources.DisplayMetrics.Density + 0.5f);
                    ValueAnimator animator = ValueAnimator.OfInt(_currentBarLinearLayout.MeasuredWidth, currentWidth);
                    animator.AddUpdateListener(new WidthAnimatorUpdateListener(_currentBarLinearLayout));
                    animator.SetDuration(500);
                    animator.Start();

                }
                else
                {
                    // Collapses the current bar's layout to zero width over 500 ms, with each
                    // frame's value passed to a WidthAnimatorUpdateListener for that layout.
                    ValueAnimator animator = ValueAnimator.OfInt(_currentBarLinearLayout.MeasuredWidth, 0);
                    animator.AddUpdateListener(new WidthAnimatorUpdateListener(_currentBarLinearLayout));
                    animator.SetDuration(500);
                    animator.Start();

                    
                }
            }
        }
    }
}
