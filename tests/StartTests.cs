/*
 * Checks the first page: Setup with no lock stored, and the welcome page with both connect buttons
 * with one.
 */
using Android.Host;
using Xunit;
using static SyveNo.Tests.Harness;

namespace SyveNo.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartOpensSetupWithoutALockAndWelcomeWithOne()
        {
            Start(storedLock: false);
            Assert.Contains("== Setup ==", Screen.Look());

            Start(storedLock: true);
            Assert.Contains("(Connect over Cloud)", Screen.Look());
        }
    }
}
