/*
 * Checks the generated bindings for the Crashlytics Answers library by recording every JNI call
 * they make. The test builds a rating, a purchase and an add-to-cart event, and logs each through
 * the shared Answers instance. It then looks only at the calls made after its starting count and
 * checks their arguments, signatures, class names and object handles. Finally it runs the
 * assembly's type registrations and checks that Java class names map to the managed types, and
 * that an unknown name maps to null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Bindings.AnswersKit;
using Java.Interop;
using Xunit;

namespace ZenlaNor.Tests
{
    public class BindingsTests
    {
        [Fact]
        public void AnswersEventsReachJavaWithTheValuesGivenAndTypeRegistrationsMapJavaNames()
        {
            // Counting first lets the test skip calls that other tests made earlier; Skip(start)
            // below uses this count.
            var start = JNIEnv.Calls.Count;

            var answers = Answers.Instance;
            var rating = new RatingEvent();
            rating.PutContentId("recipe-42");
            rating.PutContentName("Lentil soup");
            rating.PutContentType("recipe");
            rating.PutRating(4);
            answers.LogRating(rating);

            var purchase = new PurchaseEvent();
            var price = new Java.Math.BigDecimal("119.99");
            var dollars = Java.Util.Currency.GetInstance("USD");
            purchase.PutItemId("sku-1001");
            purchase.PutItemName("Time clock, yearly plan");
            purchase.PutItemType("subscription");
            purchase.PutItemPrice(price);
            purchase.PutCurrency(dollars);
            purchase.PutSuccess(true);
            answers.LogPurchase(purchase);

            var addToCart = new AddToCartEvent();
            var cartPrice = new Java.Math.BigDecimal("49.50");
            addToCart.PutItemId("sku-2002");
            addToCart.PutItemName("Badge reader");
            addToCart.PutItemPrice(cartPrice);
            answers.LogAddToCart(addToCart);

            var calls = JNIEnv.Calls.Skip(start).ToList();
            // The call is matched by the target's handle and the method name. Single fails when
            // the method ran zero or several times on that object, so every check also proves
            // exactly one call.
            JniCall On(IJavaObject target, string method) => calls.Single(c => c.Instance == target.Handle && c.MethodName == method);

            Assert.NotNull(answers);
            // The shared instance comes from the static getInstance call, and its result handle is
            // the one the wrapper holds.
            Assert.Contains(calls, c => c.Function == "CallStaticObjectMethod" && c.MethodName == "getInstance" && c.Result == answers.Handle);
            Assert.Equal(new object[] { "recipe-42" }, On(rating, "putContentId").Arguments);
            Assert.Equal(new object[] { "Lentil soup" }, On(rating, "putContentName").Arguments);
            Assert.Equal(new object[] { "recipe" }, On(rating, "putContentType").Arguments);
            Assert.Equal(new object[] { 4 }, On(rating, "putRating").Arguments);
            // The signature shows putRating takes a Java int and returns the RatingEvent, so the
            // call can be chained.
            Assert.Equal("(I)Lcom/crashlytics/android/answers/RatingEvent;", On(rating, "putRating").Signature);
            // logRating receives the very Java object the managed event wraps.
            Assert.Equal(rating.Handle, ObjectArgument(On(answers, "logRating")).Handle);

            Assert.Equal(new object[] { "sku-1001" }, On(purchase, "putItemId").Arguments);
            Assert.Equal(new object[] { "Time clock, yearly plan" }, On(purchase, "putItemName").Arguments);
            Assert.Equal(new object[] { "subscription" }, On(purchase, "putItemType").Arguments);
            Assert.Equal(new object[] { true }, On(purchase, "putSuccess").Arguments);
            var priceArgument = ObjectArgument(On(purchase, "putItemPrice"));
            Assert.Equal(price.Handle, priceArgument.Handle);
            // Origin records how the passed object was made: the BigDecimal built from the string
            // "119.99".
            Assert.Equal("new java/math/BigDecimal(\"119.99\")", priceArgument.Origin);
            var currencyArgument = ObjectArgument(On(purchase, "putCurrency"));
            Assert.Equal(dollars.Handle, currencyArgument.Handle);
            // The currency passed is the object returned by Currency.getInstance for "USD".
            Assert.Equal("java/util/Currency.getInstance(\"USD\")", currencyArgument.Origin);
            Assert.Equal(purchase.Handle, ObjectArgument(On(answers, "logPurchase")).Handle);

            Assert.Equal(new object[] { "sku-2002" }, On(addToCart, "putItemId").Arguments);
            Assert.Equal(new object[] { "Badge reader" }, On(addToCart, "putItemName").Arguments);
            Assert.Equal("new java/math/BigDecimal(\"49.50\")", ObjectArgument(On(addToCart, "putItemPrice")).Origin);
            var logAddToCart = On(answers, "logAddToCart");
            // The log call is a void instance call, resolved on the Answers class and taking one
            // AddToCartEvent.
            Assert.Equal("CallVoidMethod", logAddToCart.Function);
            Assert.Equal("com/crashlytics/android/answers/Answers", logAddToCart.ClassName);
            Assert.Equal("(Lcom/crashlytics/android/answers/AddToCartEvent;)V", logAddToCart.Signature);
            Assert.Equal(addToCart.Handle, ObjectArgument(logAddToCart).Handle);

            // throwOnError is true, so a missing registrations type fails here rather than as a
            // null call.
            var registrations = typeof(Answers).Assembly.GetType("Java.Interop.__TypeRegistrations", true);
            // RegisterPackages is static with no parameters; the Java-to-managed mapping is looked
            // up only after it runs.
            registrations.GetMethod("RegisterPackages").Invoke(null, null);
            Assert.Equal(typeof(RatingEvent), TypeManager.GetJavaToManagedType("com/crashlytics/android/answers/RatingEvent"));
            Assert.Equal(typeof(Answers), TypeManager.GetJavaToManagedType("com/crashlytics/android/answers/Answers"));
            // A name with no registered type maps to null rather than throwing.
            Assert.Null(TypeManager.GetJavaToManagedType("com/crashlytics/android/answers/NoSuchEvent"));
        }

        static JniObjectRef ObjectArgument(JniCall call)
        {
            // Fails unless the call had exactly one argument and it was a Java object reference;
            // returns that reference.
            return Assert.IsType<JniObjectRef>(Assert.Single(call.Arguments));
        }
    }
}
