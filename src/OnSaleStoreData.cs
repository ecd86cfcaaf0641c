/*
 * Serializable definitions of a limited-time offer and its sub-products, each with an owned-item
 * fallback amount.
 */
using UnityEngine;

[System.Serializable]
public class OnSaleData
{
    public string iapName;
    public int iapIndex;
    public int Duration;
    public OnSaleSubProduct[] Products;
    public int goldAmount;
    public bool adsFree;
}

[System.Serializable]
public class OnSaleSubProduct
{
    public OnSaleSubProductType Type;
    public string normalProduct;
    public int bakupProduct;
}
