/*
 * Android resource ID table: nested classes hold integer IDs as static fields. Each static
 * constructor calls ResourceIdManager.UpdateIdValues, so the IDs are refreshed before the class is
 * first used. Private constructors keep the nested classes from being instantiated.
 */
#pragma warning disable 1591

namespace VELLATIA.Adapters.Android
{
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("Xamarin.Android.Build.Tasks", "1.0.0.0")]
	public partial class Resource
	{
		
		static Resource()
		{
            global::Android.Runtime.ResourceIdManager.UpdateIdValues();
		}
		
		public Resource()
		{
		}

		public partial class Attribute
		{
			
			static Attribute()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private Attribute()
			{
			}
		}
		
		public partial class String
		{
			// aapt resource value: 0x7f050001
			public static int ApplicationName = 2130837505;
			
			// aapt resource value: 0x7f050000
			public static int Hello = 2130837504;
			
			static String()
			{
                global::Android.Runtime.ResourceIdManager.UpdateIdValues();
			}
			
			private String()
			{
			}
		}
	}
}
#pragma warning restore 1591
