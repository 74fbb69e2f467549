namespace talreZa.Commerce.App.Common;

public class NotificationHubConfig
{
    public NotificationHubConfig(string hubName, string hubConnectionString, string projectId)
    {
        HubName = hubName;
        HubConnectionString = hubConnectionString;
        ProjectId = projectId;
    }

    public string HubName { get; }
    public string HubConnectionString { get; }
    public string ProjectId { get; }
}
