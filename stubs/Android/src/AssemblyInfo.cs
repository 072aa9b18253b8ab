// The stand-in phone (stubs/Device) drives the platform's internals: its main thread, dialogs,
// activities and the Forms platform.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("Device")]
