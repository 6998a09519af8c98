using System;

namespace RemotableLegoSdk
{
    /// <summary>
    /// The root object the SDK host process serves as "RemotableLegoSdk"; the app hands it the
    /// invoker through which every SDK event comes back.
    /// </summary>
    public interface ILegoSdkRemotable
    {
        bool Init(IEventSinkInvoker remoteCallbackInvoker);
    }

    /// <summary>
    /// Lives in the app's process: runs method(data) there, on the app's own thread.
    /// </summary>
    public interface IEventSinkInvoker
    {
        void Invoke(Action<string> method, string data);
    }
}
