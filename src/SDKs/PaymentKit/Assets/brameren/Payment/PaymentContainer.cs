/*
 * Binds the generic Allocator to the product and purchase layouts used by the PaymentKit listener
 * callbacks.
 */
using System;

namespace brameren.Payment
{
public class ProductContainer : Allocator<MetaProduct,Product>
{
    public ProductContainer(System.IntPtr ptr) : base(ptr) {}
}

public class PurchaseContainer : Allocator<MetaPurchase,Purchase>
{
    public PurchaseContainer(System.IntPtr ptr) : base(ptr) {}
}
}
