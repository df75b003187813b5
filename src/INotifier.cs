/// <summary>
/// 通行证，用于指令通信和UI通信
/// </summary>
public class INotifier
{
    /// <summary>
    /// Only the receiver is required and the rest default to null, so handlers that call
    /// Body.ToString() need a non-null body.
    /// </summary>
    public INotifier(string receiver, string _name = null, object _body = null, string _sender = null)
    {
        Receiver = receiver;
        Name = _name;
        Body = _body;
        Sender = _sender;
    }

    public string Receiver { get; set; }
    public string Name { get; set; }
    public object Body { get; set; }
    public string Sender { get; set; }
}
