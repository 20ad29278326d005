// Stand-in for Unity IAP's UnityEngine.Purchasing.Extension: the purchasing module type.
namespace UnityEngine.Purchasing.Extension
{
    public interface IPurchasingModule { }
}
