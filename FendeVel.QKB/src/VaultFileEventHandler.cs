/*
 * Declares a callback reporting a vault file change, its kind and time.
 */
namespace FendeVel.QKB { 
using System;
using System.IO;
internal delegate void VaultFileEventHandler (VaultFile vf, WatcherChangeTypes wct, DateTime dt);
}
