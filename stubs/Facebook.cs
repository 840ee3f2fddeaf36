// Stand-in for the Facebook SDK (Facebook.Unity): no Facebook service is reached. Init marks the SDK initialised and
// calls back; ActivateApp prints one line saying the app activation was sent.
using System;

namespace Facebook.Unity
{
    public delegate void InitDelegate();

    public static class FB
    {
        public static bool IsInitialized { get; private set; }

        public static void Init(InitDelegate onInitComplete, object onHideUnity, string authResponse)
        {
            IsInitialized = true;
            Console.WriteLine("[Facebook] SDK initialised");
            onInitComplete?.Invoke();
        }

        public static void ActivateApp() => Console.WriteLine("[Facebook] app activation sent");
    }
}
