/// <summary>
/// Receives the store's answers forwarded by IAPManager.
/// </summary>
public interface IAPListener {
    void OnPurchased(string productId);
    void OnPurchaseFailed();
    void OnRestoreFailed();
}
