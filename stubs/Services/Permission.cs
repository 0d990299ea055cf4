// Stand-in for the Android runtime-permission plugin (AndroidPermission and its event args): every permission is
// granted, so checks answer "already granted" and requests answer with nothing denied. Requests are printed.
using System;

public class CheckEventArgs : EventArgs
{
    public string permission;
    public int requestCode;
    public CheckEventArgs(string permission, int requestCode) { this.permission = permission; this.requestCode = requestCode; }
}

public class ResultEventArgs : EventArgs
{
    public string[] denined;
    public ResultEventArgs(string[] denined) { this.denined = denined; }
}

public class ErrorEventArgs : EventArgs { }

public class AndroidPermission
{
    public Action<CheckEventArgs> OnCheckExplainAction;
    public Action<CheckEventArgs> OnCheckNonExplainAction;
    public Action<CheckEventArgs> OnCheckAlreadyAction;
    public Action<ErrorEventArgs> OnCheckFailedAction;
    public Action<ResultEventArgs> OnResultAction;

    public void Init() { }

    /// <summary>The permissions of the list that are not granted: none.</summary>
    public string[] DeninedPermissions(string[] permissions) { return new string[0]; }

    public void CheckPermission(string permission, int requestCode)
    {
        OnCheckAlreadyAction?.Invoke(new CheckEventArgs(permission, requestCode));
    }

    public void RequestPermissions(string[] permissions, int requestCode)
    {
        permissions = permissions ?? new string[0];
        StandIn.Engine.Print("permission granted: " + string.Join(", ", permissions));
        OnResultAction?.Invoke(new ResultEventArgs(new string[0]));
    }

    public void ShowDialog(string permission, int requestCode, string title, string message)
    {
        StandIn.Engine.Print("permission dialog " + permission + ": " + title + " " + message);
    }
}
