/*
 * Native layouts for GACCT responses, where each metadata struct embeds a GACCTError. Sequential
 * layout ties field order and size to the native structs that Allocator reads.
 */
using System.Runtime.InteropServices;

namespace brameren.gacct
{
using UStr = UnmanagedType;

// Error

[StructLayout(LayoutKind.Sequential)]
public struct GACCTError
{
    [MarshalAs(UStr.LPStr)] public string reasons;
    public int statusCode;
    /// <summary>
    /// A four-byte Bool, so any nonzero native value reads as true.
    /// </summary>
    [MarshalAs(UStr.Bool)] public bool isError;
};

// Age

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct MetaAge
{
    public GACCTError error;
};

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Age
{
    [MarshalAs(UStr.ByValTStr, SizeConst = 8)]
    public string reserved;
};

// ChargeLimit

[StructLayout(LayoutKind.Sequential)]
public struct MetaChargeLimit
{
    /// <summary>
    /// age and the four-character inline field come before the embedded error, so the error starts
    /// eight bytes in.
    /// </summary>
    public int age;

    [MarshalAs(UStr.ByValTStr, SizeConst = 4)]
    public string reserved;

    public GACCTError error;
};

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct ChargeLimit
{
    /// <summary>
    /// An eight-byte double followed by a four-byte Bool and four reserved bytes.
    /// </summary>
    public double price;
    
    [MarshalAs(UStr.Bool)] public bool active;
    
    [MarshalAs(UStr.ByValTStr, SizeConst = 4)]
    public string reserved;
};

// Verify

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct MetaVerify
{
    public int CurrentFreeCoin;
    public int CurrentPaidCoin;
    public int AdditionalFreeCoin;
    public int AdditionalPaidCoin;
    public GACCTError error;
};

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Verify
{
    [MarshalAs(UStr.LPStr)]
    public string orderId;

    [MarshalAs(UStr.LPStr)]
    public string productId;
};
}
