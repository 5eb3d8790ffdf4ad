// Stand-in for the AndroidRuntimePermissions plug-in: asking for Android permissions. This machine
// has nothing to ask, so every permission is granted. The plug-in itself is not rebuilt.
public static class AndroidRuntimePermissions
{
    public enum Permission { Denied = 0, Granted = 1, ShouldAsk = 2 }

    public static Permission[] RequestPermissions(params string[] permissions)
    {
        var result = new Permission[permissions == null ? 0 : permissions.Length];
        for (int i = 0; i < result.Length; i++) result[i] = Permission.Granted;
        return result;
    }
}
