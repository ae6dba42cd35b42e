/*
 * Builds a timed-event bar from the EcoCounterBar layout and its styled attributes, then changes
 * its look only through property setters and AnimateBehavoiur. Initialize inflates the layout,
 * caches the child views in fields, reads both icons and the name, and starts the inactive look.
 * TimerValue rewrites the timer text, and BarHeight starts a WeightAnimation on the bar view.
 * AnimateBehavoiur starts three separate ValueAnimators together, one for the fades, one for the
 * row's brightness and one for the icon's size. Each public constructor runs Initialize, so the
 * cached fields are filled before any member reads them.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using VELLATIA.Android.UILogic.Animations;
using System;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    /// <summary>
    /// Bar for a timed driving event such as idling. Like EcoIndicatorBar it fades its name and bar
    /// in and brightens when active, and also shows the event's timer in seconds, with a bar whose
    /// height follows the timer.
    /// </summary>
    public class EcoCounterBar : RelativeLayout
    {
        TableLayout _tableLayout;
        TextView _nameTextView;
        TextView _timerTextView;
        View _barView;
        ImageView _iconImageView;

        Drawable _enabledIcon;
        Drawable _disabledIcon;

        float _timerValue;

        /// <summary>
        /// The handle constructor wraps an existing Java object and does no inflation or attribute
        /// reading.
        /// </summary>
        protected EcoCounterBar(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EcoCounterBar(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public EcoCounterBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public EcoCounterBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public EcoCounterBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            // With attachToRoot true the inflated children go under this bar, so the FindViewById
            // calls below search them.
            LayoutInflater.From(context).Inflate(Resource.Layout.EcoCounterBar, this, true);

            _tableLayout = FindViewById<TableLayout>(Resource.Id.eco_counter_bar_table_layout);
            _nameTextView = FindViewById<TextView>(Resource.Id.eco_counter_bar_text_view);
            _timerTextView = FindViewById<TextView>(Resource.Id.eco_counter_bar_timer_text_view);
            _barView = FindViewById<View>(Resource.Id.eco_counter_bar_view);
            _iconImageView = FindViewById<ImageView>(Resource.Id.eco_bar_image_view);

            // The TypedArray is recycled in finally, so it is returned even if a read throws.
            TypedArray array = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.EcoCounterBar, 0, 0);

            try
            {
                _enabledIcon = array.GetDrawable(Resource.Styleable.EcoCounterBar_eco_counter_bar_list_icon_enabled);
                _disabledIcon = array.GetDrawable(Resource.Styleable.EcoCounterBar_eco_counter_bar_list_icon_disabled);
                Icon = _disabledIcon;

                _nameTextView.Text = array.GetString(Resource.Styleable.EcoCounterBar_eco_counter_bar_list_name);

                // Starts inactive: the name, timer and bar fade toward 0 and the row toward 0.3,
                // starting from the alpha the inflated views have.
                AnimateBehavoiur(false);
            }
            finally
            {
                array.Recycle();
            }
        }

        /// <summary>
        /// Set by the owner before AnimateBehavoiur; the bar itself only stores it.
        /// </summary>
        public bool BehaviourEnabled { get; set; }

        /// <summary>
        /// Seconds the event has lasted, shown as whole seconds.
        /// </summary>
        public float TimerValue
        {
            get
            {
                return _timerValue;
            }
            set
            {
                _timerValue = value;
                // The cast truncates toward zero, so 12.9 shows "12 s".
                _timerTextView.Text = ((int)value) + " s";
            }
        }

        /// <summary>
        /// Height of the bar as a share of 100, animated from the current one.
        /// </summary>
        public int BarHeight
        {
            set
            {
                // The start is the weight the view has now, so a new value set mid-animation
                // continues from where the last one got to. For example, from 20 to 80, at
                // interpolatedTime 0.5 the weight is 50.
                _barView.StartAnimation(new WeightAnimation(_barView, ((LinearLayout.LayoutParams)_barView.LayoutParameters).Weight, value) { Duration = 1000 });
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

        /// <summary>
        /// true gives the enabled icon, fades the name, timer and bar 0→1 over 1 s, brightens the
        /// row 0.3→1 over 250 ms and grows the icon 30→40 dp; false reverses each step from the
        /// views' current values.
        /// </summary>
        public void AnimateBehavoiur(bool value)
        {
            // The icon swaps at once, before any fade has run.
            Icon = value ? _enabledIcon : _disabledIcon;

            // On false the fade starts at the name's current alpha, so a reversal mid-fade carries
            // on from there. The timer and bar take the name's value, not their own.
            ValueAnimator nameTextViewValueAnimator = value ? ValueAnimator.OfFloat(0, 1) : ValueAnimator.OfFloat(_nameTextView.Alpha, 0);
            nameTextViewValueAnimator.SetDuration(1000);

            if (value)
            {
                nameTextViewValueAnimator.SetInterpolator(new AccelerateInterpolator(2));
            }
            else
            {
                nameTextViewValueAnimator.SetInterpolator(new DecelerateInterpolator(100));
            }

            nameTextViewValueAnimator.Update += (object s, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _nameTextView.Alpha = (float)e.Animation.AnimatedValue;
                _timerTextView.Alpha = (float)e.Animation.AnimatedValue;
                _barView.Alpha = (float)e.Animation.AnimatedValue;
            };
            nameTextViewValueAnimator.Start();

            // The row never drops below 0.3, so an inactive bar stays visible but dimmed.
            ValueAnimator tableLayoutValueAnimator = value ? ValueAnimator.OfFloat(0.3f, 1) : ValueAnimator.OfFloat(_tableLayout.Alpha, 0.3f);
            tableLayoutValueAnimator.SetDuration(250);

            if (value)
            {
                tableLayoutValueAnimator.SetInterpolator(new AccelerateInterpolator(2));
            }
            else
            {
                tableLayoutValueAnimator.SetInterpolator(new DecelerateInterpolator(2));
            }

            tableLayoutValueAnimator.Update += (object s, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _tableLayout.Alpha = (float)e.Animation.AnimatedValue;
            };
            tableLayoutValueAnimator.Start();

            // dp are turned into pixels and rounded. With density 2.0 this gives 60 and 80 px, and
            // with 1.5 it gives 45 and 60 px.
            int sizeFrom = (int)(Context.Resources.DisplayMetrics.Density * 30 + 0.5f);
            int sizeTo = (int)(Context.Resources.DisplayMetrics.Density * 40 + 0.5f);

            // The reverse starts from the icon's laid-out Width. This is 0 before the first layout
            // pass, so the call from Initialize grows the icon from 0 to sizeFrom.
            ValueAnimator iconImageViewValueAnimator = value ? ValueAnimator.OfFloat(sizeFrom, sizeTo) : ValueAnimator.OfFloat(_iconImageView.Width, sizeFrom);
            iconImageViewValueAnimator.SetDuration(250);
            iconImageViewValueAnimator.Update += (object s, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                // The boxed value is unboxed as float, then truncated to whole pixels. Width and
                // height get the same value, so the icon stays square.
                _iconImageView.LayoutParameters.Width = (int)(float)e.Animation.AnimatedValue;
                _iconImageView.LayoutParameters.Height = (int)(float)e.Animation.AnimatedValue;
            };
            iconImageViewValueAnimator.Start();
        }
    }
}
