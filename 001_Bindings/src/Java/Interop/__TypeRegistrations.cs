/*
 * Tells the Android runtime how to turn Java class names in one package into managed types.
 * RegisterPackages hands TypeManager the package prefix together with a callback. The callback
 * fills a static mapping table on its first call, then passes that table and the requested Java
 * name to Lookup. Lookup resolves the match to a Type, or returns null.
 */
namespace Java.Interop {
	using System;
	using System.Linq;
	using Android.Runtime;

	class __TypeRegistrations {
		/// <summary>
		/// Stays null until the first lookup. After that it holds "javaName:managedName" pairs
		/// separated by a colon, and later calls reuse it.
		/// </summary>
		static string[] package_com_crashlytics_android_answers_mappings;

		static public void RegisterPackages ()
		{
			// The two arrays are parallel: the converter at index 0 serves the package at index 0.
			TypeManager.RegisterPackages (
					new string[]{"com/crashlytics/android/answers"},
					new Converter<string, Type>[]{new Converter<string, Type>(lookup_com_crashlytics_android_answers_package)}
			);
		}

		static Type Lookup (string[] mappings, string javaType)
		{
			var t = TypeManager.LookupTypeMapping (mappings, javaType);
			// If the Java name has no entry in the table, the result is null rather than an
			// exception.
			if (t == null)
				return null;
			// The managed name carries no assembly, so Type.GetType searches only the calling
			// assembly and the core library. It returns null if the type is not found there.
			return Type.GetType (t);
		}

		static Type lookup_com_crashlytics_android_answers_package (string klass)
		{
			if (package_com_crashlytics_android_answers_mappings == null) {
				package_com_crashlytics_android_answers_mappings = new string[]{
						"com/crashlytics/android/answers/AddToCartEvent:Bindings.AnswersKit.AddToCartEvent",
						"com/crashlytics/android/answers/Answers:Bindings.AnswersKit.Answers",
						"com/crashlytics/android/answers/AnswersEvent:Bindings.AnswersKit.AnswersEvent",
						"com/crashlytics/android/answers/AppMeasurementEventLogger:Bindings.AnswersKit.AppMeasurementEventLogger",
						"com/crashlytics/android/answers/BuildConfig:Bindings.AnswersKit.BuildConfig",
						"com/crashlytics/android/answers/ContentViewEvent:Bindings.AnswersKit.ContentViewEvent",
						"com/crashlytics/android/answers/CustomEvent:Bindings.AnswersKit.CustomEvent",
						"com/crashlytics/android/answers/FirebaseAnalyticsEvent:Bindings.AnswersKit.FirebaseAnalyticsEvent",
						"com/crashlytics/android/answers/FirebaseAnalyticsEventMapper:Bindings.AnswersKit.FirebaseAnalyticsEventMapper",
						"com/crashlytics/android/answers/InviteEvent:Bindings.AnswersKit.InviteEvent",
						"com/crashlytics/android/answers/LevelEndEvent:Bindings.AnswersKit.LevelEndEvent",
						"com/crashlytics/android/answers/LevelStartEvent:Bindings.AnswersKit.LevelStartEvent",
						"com/crashlytics/android/answers/LoginEvent:Bindings.AnswersKit.LoginEvent",
						"com/crashlytics/android/answers/PredefinedEvent:Bindings.AnswersKit.PredefinedEvent",
						"com/crashlytics/android/answers/PurchaseEvent:Bindings.AnswersKit.PurchaseEvent",
						"com/crashlytics/android/answers/RatingEvent:Bindings.AnswersKit.RatingEvent",
						"com/crashlytics/android/answers/SearchEvent:Bindings.AnswersKit.SearchEvent",
						"com/crashlytics/android/answers/ShareEvent:Bindings.AnswersKit.ShareEvent",
						"com/crashlytics/android/answers/SignUpEvent:Bindings.AnswersKit.SignUpEvent",
						"com/crashlytics/android/answers/StartCheckoutEvent:Bindings.AnswersKit.StartCheckoutEvent",
				};
			}
			// For example, a request for "com/crashlytics/android/answers/LoginEvent" pairs with
			// "Bindings.AnswersKit.LoginEvent".
			return Lookup (package_com_crashlytics_android_answers_mappings, klass);
		}
	}
}
