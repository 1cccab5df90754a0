// Stand-in for IOS Native's in-app purchase namespace: the game only names it in a using directive (ImportFrom).
namespace IOSInAppPurchase
{
    static class Namespace { }
}
