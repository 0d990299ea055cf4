// Stand-in for the share plugin (ShareClass): prints what would be shared.
public static class ShareClass
{
    public static void shareText(string subject, string body)
    {
        StandIn.Engine.Print("share " + (string.IsNullOrEmpty(subject) ? "" : subject + ": ") + body);
    }
}
