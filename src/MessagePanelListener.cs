/// <summary>
/// Told each time the MessagePanel closes, whichever button closed it.
/// </summary>
public interface MessagePanelListener {
    void OnMessagePanelClosed();
}
