/*
 * Runs a console self-check in place of the remoting server. It creates the SDK root directly in
 * this process, prints its status and reads the Bluetooth dongle flag. The class also acts as its
 * own event sink, so callbacks only print their data and are not forwarded anywhere.
 */
using QuareNex.Helpers;
using QuareNex.Wrapper;
using RemotableLegoSdk;
using System;
using WinDesktopSDKHostApp;

namespace ProcessHelpers
{
    class InteractiveStandaloneTest : IEventSinkInvoker
    {
        ILegoSdkRemotable root;
        IQuareNex    sdk;

        public InteractiveStandaloneTest()
        {
            root = new RemotableLegoSdkRoot();
            // The root implements both interfaces, so root and sdk are the same object seen
            // through two interfaces.
            sdk = root as IQuareNex;
        }

        void SimulateNetworkInit()
        {
            Console.WriteLine("[TestMode]: Will now simulate a network Init ..");
            var result = root.Init(this);
            Console.WriteLine("[TestMode]: Result from Init = " + result);
        }

        void TestLegacyBTCheck()
        {
            var mustBeTrue = BluetoothAdapter.IsBLESupportedViaDongleAndTurnedOn;
        }

        public void Run()
        {
            Console.WriteLine("[TestMode]: SKD status = " + sdk.Status);
            TestLegacyBTCheck();
        }

        public void Invoke(Action<string> method, string data)
        {
            Console.WriteLine("[TestMode]: IEventSinkInvoker Invoke, data = " + data);
        }
    }
}
