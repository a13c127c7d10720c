/*
 * Launches the app, builds every concrete, non-generic Page type in the app's assembly on the main
 * thread, and collects only the pages whose construction fails with a XAML parse error anywhere in
 * the exception's inner chain. The page-count assertion keeps the test from passing when the type
 * scan finds almost nothing.
 */
using System;
using System.Linq;
using System.Reflection;
using Xamarin.Forms;
using Xunit;

namespace ZenlaNor.Tests
{
    [Collection("app")]
    public class PagesTests
    {
        [Fact]
        public void EveryPageBuildsWithItsXamlAndTheAppResources()
        {
            AppDriver.Launch();
            // The public constructor with the fewest parameters is chosen so the fewest arguments
            // need faking; a type with no public constructor gets null and is dropped by the next
            // Where.
            var pages = typeof(App).Assembly.GetTypes()
                .Where(t => typeof(Page).IsAssignableFrom(t) && !t.IsAbstract && !t.ContainsGenericParameters)
                .Select(t => (type: t, ctor: t.GetConstructors().OrderBy(c => c.GetParameters().Length).FirstOrDefault()))
                .Where(p => p.ctor != null).ToList();
            var broken = pages.Select(p => AppDriver.OnMain(() =>
            {
                try
                {
                    // Each argument is its declared default if it has one, otherwise the zero
                    // value for a value type or null for a reference type; for example (int id,
                    // string name = "x") is called with 0 and "x".
                    p.ctor.Invoke(p.ctor.GetParameters().Select(a => a.HasDefaultValue ? a.DefaultValue : a.ParameterType.IsValueType ? Activator.CreateInstance(a.ParameterType) : null).ToArray());
                    return null;
                }
                catch (TargetInvocationException ex)
                {
                    // a page may want what its caller hands it; only its XAML and resources count here
                    for (Exception e = ex; e != null; e = e.InnerException)
                        if (e is Xamarin.Forms.Xaml.XamlParseException)
                            return $"{p.type.Name}: {e.Message}";
                    return null;
                }
            })).Where(x => x != null).ToList();
            Assert.True(pages.Count > 60, $"{pages.Count} pages");
            Assert.Empty(broken);
        }
    }
}
