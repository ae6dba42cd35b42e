using Android.App;
using GalaSoft.MvvmLight.Ioc;
using VELLATIA.Adapters;
using VELLATIA.BL.Static;
using VELLATIA.LocalizedResources.Resources;
using VELLATIA.Tests;
using Xunit;

namespace VELLATIA.JobTests
{
    public partial class Jobs
    {
        private const string NewEmail = "anna@example.com";

        /// <summary>The password on the ApiServer's line that starts so, as it would mail it.</summary>
        private string MailedPassword(string line) => Phone.WaitForRequest(line).Split("password: ")[1];

        /// <summary>Presses choice n of the dialog showing, after checking its title; waits until the progress overlay is gone.</summary>
        private void Answer(string title, int n, string overlay = "progressBarFrameLayout")
        {
            Assert.Equal(title, Phone.WaitForDialog().Title);
            ActivityThread.AnswerDialog(n);
            Phone.WaitFor("the overlay gone", () => Phone.View(overlay) == null ? "" : null);
        }

        /// <summary>Opens the start page's menu (the drawer stays open while another page is on top).</summary>
        private void OpenMenu()
        {
            if (Phone.WaitForView("ButtonActionBarHamburger") != null && Phone.View("NavigationDrawer") == null)
                Phone.Tap("ButtonActionBarHamburger");
        }

        /// <summary>Job 3: register; a taken e-mail gets the app's message; the success page leads to sign-in.</summary>
        [Fact, Order(100)]
        public void RegisterSendsTheFormAndItsSuccessPageLeadsToSignIn()
        {
            Phone.Tap("registerButton");
            Phone.Type("email_edittext", Backend.Email);
            Phone.Type("firstName_edittext", "Anna");
            Phone.Type("lastName_edittext", "Nowak");
            Phone.Type("adapterId_edittext", "12345678");
            Phone.Tap("next_button");
            Answer(AppResources.MessageBoxAccountFoundTitle, 1);

            Phone.Type("email_edittext", NewEmail);
            Phone.Type("adapterId_edittext", "12345678");
            Phone.Tap("next_button");
            Phone.Tap("sign_in_button");

            Phone.WaitForActivity("SignInB2CActivity");
            Phone.WaitForRequest("Registered " + NewEmail + " (Anna Nowak, adapter 12345678), password: ");
        }

        /// <summary>Job 2: password recovery from the sign-in form; an unknown e-mail gets the app's message.</summary>
        [Fact, Order(110)]
        public void RecoveryOfAKnownEmailShowsTheSuccessPageAndAnUnknownOneIsRefused()
        {
            Phone.Tap("forgotPasswordLink");
            Phone.Type("email_edittext", "nobody@example.com");
            Phone.Tap("next_button");
            Answer(AppResources.MessageBoxAccountNotFoundTitle, 0);

            Phone.Type("email_edittext", NewEmail);
            Phone.Tap("next_button");
            Phone.WaitForActivity("RecoverySuccessActivity");
            Phone.WaitForRequest("Password reset for " + NewEmail);
            Phone.Tap("sign_in_button");
            Phone.WaitForActivity("SignInB2CActivity");
        }

        /// <summary>Job 2: the new driver signs in with the mailed password and lands on the start page, the back stack cleared.</summary>
        [Fact, Order(120)]
        public void SignInWithTheMailedPasswordLandsOnTheStartPage()
        {
            Phone.Type("email", NewEmail);
            Assert.False(Phone.View("signInButton").Enabled);
            Phone.Type("password", MailedPassword("Password reset for " + NewEmail));
            Phone.Tap("signInButton");

            Phone.WaitForActivity("NewRouteActivity");
            Phone.WaitForRequest("POST /Driver/Login 200");
            Phone.WaitForRequest("/Vehicles 200");
            Phone.WaitForRequest("GET /MobileStatistics/Driver/");
            Assert.True(SimpleIoc.Default.GetInstance<INavigationService>().BackstackEmpty());
        }

        /// <summary>
        /// Job 2, after signing out: an empty password keeps the button off, a wrong one gets the app's message over the
        /// sign-in overlay and keeps the form; the seeded driver signs in (the later jobs drive as this driver).
        /// </summary>
        [Fact, Order(130)]
        public void AWrongPasswordIsRefusedAndTheSeededDriverSignsIn()
        {
            OpenMenu();
            Phone.Tap("ListItemSettings");
            Phone.Tap("SettingsListItemSignOut");
            Answer(AppResources.MessageBoxSignOutTitle, 0);
            Phone.WaitForActivity("NewRouteActivity");
            OpenMenu();
            Phone.Tap("ListItemSignIn");

            Phone.Type("email", Backend.Email);
            Assert.False(Phone.View("signInButton").Enabled);
            Phone.Type("password", "wrongpass1");
            Phone.Tap("signInButton");
            Assert.Equal(AppResources.MessageBoxInvalidCredentialsTitle, Phone.WaitForDialog().Title);
            Assert.NotNull(Phone.View("progressBarFrameLayout"));
            ActivityThread.AnswerDialog(0);
            Phone.WaitFor("the password cleared", () => Phone.View("password")?.Text == "" ? "" : null);
            Assert.Equal("SignInB2CActivity", Phone.Activity);
            // Back closes the error as its button does.
            Phone.Type("password", "wrongpass1");
            Phone.Tap("signInButton");
            Phone.WaitForDialog();
            ActivityThread.Back();
            Phone.WaitFor("the password cleared", () => Phone.View("password")?.Text == "" ? "" : null);

            Phone.Type("password", Backend.Password);
            Phone.Tap("signInButton");
            Phone.WaitForActivity("NewRouteActivity");
            Phone.WaitFor("the signed-in menu", () => Phone.View("ListItemCarManager"));
            Phone.WaitForRequest("GET /MobileStatistics/Driver/" + GlobalVariables.DriverId + " 200");
        }
    }
}
