// Stand-in for the game engine's assertions (UnityEngine.Assertions): a failed assertion is logged
// as an assertion (LogType.Assert) in the engine's wording, as a player does; nothing is thrown.
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
    public static class Assert
    {
        public static void IsTrue(bool condition, string message = null)
        {
            if (!condition) Fail("Value was False", "True", message);
        }

        public static void IsNotNull(object value, string message = null)
        {
            if (value == null || value is Object o && o == null) Fail("Value was Null", "Value was not Null", message);
        }

        public static void AreEqual<T>(T expected, T actual, string message = null)
        {
            if (!EqualityComparer<T>.Default.Equals(expected, actual)) Fail("Values are not equal.", actual + " == " + expected, message);
        }

        private static void Fail(string failure, string expected, string message)
        {
            Debug.LogAssertion("Assertion failure. " + failure + "\nExpected: " + expected + (message == null ? "" : "\n" + message));
        }
    }
}
