/* Stand-in for the Windows Service Control Manager calls (advapi32.dll, kernel32.dll) that the
   PDU service's SetServiceConfig makes. mono-service hosts the service here and there is no SCM,
   so every call succeeds: the handles are small non-zero numbers (they pass ToInt32() > 0) and
   the failure actions are accepted and not kept. PDUService.exe.config maps both DLL names here. */

void *OpenSCManager(const char *machineName, const char *databaseName, unsigned int access)
{
    return (void *)1;
}

void *LockServiceDatabase(void *scManager)
{
    return (void *)2;
}

void *OpenService(void *scManager, const char *serviceName, int access)
{
    return (void *)3;
}

int ChangeServiceConfig2(void *service, int infoLevel, void *info)
{
    return 1;
}

int UnlockServiceDatabase(void *scLock)
{
    return 1;
}

int CloseServiceHandle(void *handle)
{
    return 1;
}

int GetLastError(void)
{
    return 0;
}
