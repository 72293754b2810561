#if UNITY_ANDROID

namespace GooglePlayGames.Android
{
    using UnityEngine;

    /// <summary>
    /// Default proxy object to use when there is nothing else. Doesn't do
    /// anything.
    /// </summary>
    internal class NoopProxy : AndroidJavaProxy {
        private string mInterfaceClass;

        internal NoopProxy(string javaInterfaceClass) :
            base(javaInterfaceClass) {
            mInterfaceClass = javaInterfaceClass;
        }

        /// <summary>
        /// Invoke the specified methodName and args.
        /// </summary>
        /// <param name="methodName">Method name.</param>
        /// <param name="args">Arguments.</param>
        public override AndroidJavaObject Invoke(string methodName, object[] args) {
            return null;
        }

        public override AndroidJavaObject Invoke(string methodName, AndroidJavaObject[] javaArgs) {
            return null;
        }
    }
}
#endif
