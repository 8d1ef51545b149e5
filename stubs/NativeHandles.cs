// Stand-in for the native engine's handle types. The managed classes only hold pointers to
// these; nothing reads through them, so each is a plain empty struct.

public struct df_session { }

public struct df_lock { }

public struct dfLock { }

public struct DfvVault { }

public struct BlueFusionSingleton { }
