/// <summary>
/// Called when a warning box closes (OK, Cancel or its Delay running out).
/// </summary>
public delegate void WarningResult();

/// <summary>
/// A warning box's style and texts; an empty OkString or CancelString keeps the layout's label,
/// and a positive Delay closes the box after that many seconds.
/// </summary>
public class WarningMessage
{
    public enum MessageEnumType
    {
        RedWarning,
        BlueWarning,
        YesOrNoWarning,
    }

    public MessageEnumType MessageType;
    public string Title;
    public string Message;
    public string OkString;
    public string CancelString;
    public float Delay;
    public WarningResult result;

    public WarningMessage(MessageEnumType type, string title, string message, string okString, string cancelString)
    {
        MessageType = type;
        Title = title;
        Message = message;
        OkString = okString;
        CancelString = cancelString;
    }
}
