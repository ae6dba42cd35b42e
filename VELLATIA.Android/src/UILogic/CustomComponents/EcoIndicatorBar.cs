/*
 * A RelativeLayout row with a name label, a bar view, an icon and an enclosing table; its enabled
 * and disabled icons and its name text come from XML attributes. Its one change of look is
 * AnimateBehavoiur, which swaps the icon and starts three animators together. The label and bar
 * fade fully in or out, the table fades between 0.3 and full opacity, and the icon grows or
 * shrinks between 30 and 40 dp. The row stores no enabled flag: the caller tracks it and calls
 * AnimateBehavoiur on each change, and Initialize calls it with false so a new row starts in the
 * disabled look.
 */
using Android.Animation;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using System;
using System.Text;

namespace VELLATIA.Android.UILogic.CustomComponents
{
    public class EcoIndicatorBar : RelativeLayout
    {
        TableLayout _tableLayout;
        TextView _nameTextView;
        View _barView;
        ImageView _iconImageView;

        /// <summary>
        /// Loaded once in Initialize. GetDrawable gives null when an attribute is absent, and the
        /// icon setter then clears the background.
        /// </summary>
        Drawable _enabledIcon;
        Drawable _disabledIcon;
        

        protected EcoIndicatorBar(IntPtr javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EcoIndicatorBar(Context context) : base(context)
        {
            Initialize(context, null);
        }

        public EcoIndicatorBar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context, attrs);
        }

        public EcoIndicatorBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Initialize(context, attrs);
        }

        public EcoIndicatorBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Initialize(context, attrs);
        }

        private void Initialize(Context context, IAttributeSet attrs)
        {
            LayoutInflater.From(context).Inflate(Resource.Layout.EcoIndicatorBar, this, true);

            _tableLayout = FindViewById<TableLayout>(Resource.Id.eco_indicator_bar_table_layout);
            _nameTextView = FindViewById<TextView>(Resource.Id.eco_indicator_bar_text_view);
            _barView = FindViewById<View>(Resource.Id.eco_indicator_view);
            _iconImageView = FindViewById<ImageView>(Resource.Id.eco_bar_image_view);

            TypedArray array = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.EcoIndicatorBar, 0, 0);

            try
            {
                _enabledIcon = array.GetDrawable(Resource.Styleable.EcoIndicatorBar_eco_indicator_bar_list_icon_enabled);
                _disabledIcon = array.GetDrawable(Resource.Styleable.EcoIndicatorBar_eco_indicator_bar_list_icon_disabled);
                Icon = _disabledIcon;

                _nameTextView.Text = array.GetString(Resource.Styleable.EcoIndicatorBar_eco_indicator_bar_list_name);

                AnimateBehavoiur(false);
            }
            finally
            {
                array.Recycle();
            }
        }

        /// <summary>
        /// The setter puts the drawable in the image view's background rather than its source.
        /// </summary>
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

        public void AnimateBehavoiur(bool value)
        {
            Icon = value ? _enabledIcon : _disabledIcon;

            // Fading out starts from the label's present alpha, so a fade-in cut short does not
            // jump back to 1 first. Fading in always restarts from 0.
            ValueAnimator nameTextViewValueAnimator = value ? ValueAnimator.OfFloat(0, 1) : ValueAnimator.OfFloat(_nameTextView.Alpha, 0);
            nameTextViewValueAnimator.SetDuration(1000);

            if (value)
            {
                nameTextViewValueAnimator.SetInterpolator(new AccelerateInterpolator(2));
            }
            else
            {
                // A factor of 100 makes almost the whole fade-out happen in the first moments of
                // the 1000 ms.
                nameTextViewValueAnimator.SetInterpolator(new DecelerateInterpolator(100));
            }

            nameTextViewValueAnimator.Update += (object s, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                // Label and bar get the same value on each frame, so they fade together.
                _nameTextView.Alpha = (float)e.Animation.AnimatedValue;
                _barView.Alpha = (float)e.Animation.AnimatedValue;
            };

            nameTextViewValueAnimator.Start();

            // The table never drops below 0.3, so a disabled row stays faintly visible.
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

            // Converts 30 dp and 40 dp to pixels with rounding. At density 2.625, 78.75 + 0.5
            // truncates to 79 px and 105 + 0.5 truncates to 105 px.
            int sizeFrom = (int)(Context.Resources.DisplayMetrics.Density * 30 + 0.5f);
            int sizeTo = (int)(Context.Resources.DisplayMetrics.Density * 40 + 0.5f);

            // Shrinking starts from the icon's present laid-out width rather than from 40 dp.
            ValueAnimator iconImageViewValueAnimator = value ? ValueAnimator.OfFloat(sizeFrom, sizeTo) : ValueAnimator.OfFloat(_iconImageView.Width, sizeFrom);
            iconImageViewValueAnimator.SetDuration(250);

            iconImageViewValueAnimator.Update += (object s, ValueAnimator.AnimatorUpdateEventArgs e) =>
            {
                _iconImageView.LayoutParameters.Width = (int)e.Animation.AnimatedValue;
                _iconImageView.LayoutParameters.Height = (int)e.Animation.AnimatedValue;
            };

            iconImageViewValueAnimator.Start();
        }
    }
}
