/*
 * Binds the generic Allocator to each GACCT response layout, so building a response from a
 * callback pointer copies the data out and frees the native memory.
 */
using System;
using brameren.Payment;

namespace brameren.gacct
{
public class AgeResponse : Allocator<MetaAge,Age>
{
    public AgeResponse(System.IntPtr ptr) : base(ptr) {}
}

public class ChargeLimitResponse : Allocator<MetaChargeLimit,ChargeLimit>
{
    public ChargeLimitResponse(System.IntPtr ptr) : base(ptr) {}
}

public class VerifyResponse : Allocator<MetaVerify,Verify>
{
    public VerifyResponse(System.IntPtr ptr) : base(ptr) {}
}
}
