// Logs a rating, a purchase and an add-to-cart event through the Answers binding, then prints the Java
// calls the Mono.Android stand-in recorded. Run: dotnet run --project 001_Bindings/example
using System;
using Android.Runtime;
using Bindings.AnswersKit;

var answers = Answers.Instance;

var rating = new RatingEvent();
rating.PutContentId("recipe-42");
rating.PutContentName("Lentil soup");
rating.PutContentType("recipe");
rating.PutRating(4);
answers.LogRating(rating);

var purchase = new PurchaseEvent();
purchase.PutItemId("sku-1001");
purchase.PutItemName("Time clock, yearly plan");
purchase.PutItemType("subscription");
purchase.PutItemPrice(new Java.Math.BigDecimal("119.99"));
purchase.PutCurrency(Java.Util.Currency.GetInstance("USD"));
purchase.PutSuccess(true);
answers.LogPurchase(purchase);

var addToCart = new AddToCartEvent();
addToCart.PutItemId("sku-2002");
addToCart.PutItemName("Badge reader");
addToCart.PutItemType("hardware");
addToCart.PutItemPrice(new Java.Math.BigDecimal("49.50"));
addToCart.PutCurrency(Java.Util.Currency.GetInstance("EUR"));
answers.LogAddToCart(addToCart);

Console.WriteLine($"Recorded Java calls ({JNIEnv.Calls.Count}):");
foreach (var call in JNIEnv.Calls)
    Console.WriteLine("  " + call);
