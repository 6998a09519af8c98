using System.Runtime.CompilerServices;

// The SDK host builds the wrappers through their remote-facing (internal) constructors.
[assembly: InternalsVisibleTo("WeDo 2.0_LEGO Wireless SDK 2.x")]
