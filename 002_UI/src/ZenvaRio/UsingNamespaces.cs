// Namespaces that the device-side files name only in using lines; they hold no types.
namespace ZenvaRio.Internal { }
namespace QuareNexUnityCallbacks { }
