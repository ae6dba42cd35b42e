/*
 * Launches the app: it fades in a splash image, runs one-time app initialization, and then starts
 * PostSplashActivity. NoHistory keeps the splash screen out of the back stack, so Back does not
 * return to it.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using static VELLATIA.Adapters.Android.NavigationService;
using VELLATIA.Models;
using LocalyticsXamarin.Android;

namespace VELLATIA.Android.Activities
{
	[Activity(MainLauncher = true, Theme = "@style/SplashPage", NoHistory = true)]
	public class SplashActivity : Activity
	{
		protected override async void OnCreate(Bundle bundle)
		{           
			// The view starts fully transparent so the animation below can fade it in.
			var contentView = new View(this)
			{
				Background = GetDrawable(Resource.Drawable.Splash),
				Alpha = 0,
			};

			SetContentView(contentView);

			// Animates from 0 to 1 over 1000 milliseconds, copying each value to the view's alpha.
			var animation = global::Android.Animation.ValueAnimator.OfFloat(0, 1f);
			animation.SetDuration(1000);
			animation.Update += (s, e) =>
			{
				contentView.Alpha = (float)e.Animation.AnimatedValue;
			};
			animation.Start();

			base.OnCreate(bundle);

			// The outer task wraps an async lambda. Unwrap yields a task that completes only when
			// the inner initialization has finished.
			var initialization = new Task<Task>(async () =>
			{
				// Skips App.Init and the lifecycle-callback registration when the app is already
				// initialized, so relaunching the splash does not do them twice.
				if (!App.Initialized)
				{
					await App.Init();
					
					Application.RegisterActivityLifecycleCallbacks(new LocalyticsActivityLifecycleCallbacks(this.Application));

				}
			});

			var initAwaiter = initialization.Unwrap().GetAwaiter();
			// GetResult rethrows any initialization exception before navigation; on success
			// PostSplashActivity starts.
			initAwaiter.OnCompleted(() => 
			{
				initAwaiter.GetResult();
				this.StartActivity(typeof(PostSplashActivity));
			});

			// The task is created cold, so nothing runs until Start, which comes after the
			// continuation is attached.
			initialization.Start();
		}
	}
}
