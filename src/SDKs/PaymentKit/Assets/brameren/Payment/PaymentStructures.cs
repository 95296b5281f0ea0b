/*
 * Native layouts for PaymentKit results: a container header that locates the metadata and records,
 * plus metadata and record structs for products and purchases. Sequential layout means field order
 * and sizes here must match the native structs exactly, because Allocator reads them straight from
 * unmanaged memory.
 */
using System;
using System.Runtime.InteropServices;

namespace brameren.Payment
{
using UStr = UnmanagedType;

//========================
//	Container
//========================

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Header
{
    /// <summary>
    /// Points to a table of dataBlockCount pointers that Allocator frees one by one after reading.
    /// </summary>
    public IntPtr  dataBlock;
    /// <summary>
    /// Byte counts used as offsets: the metadata starts headerSize bytes after the header, the
    /// records start metaSize bytes after that, and each record is contentSize bytes apart.
    /// </summary>
    public uint    headerSize;
    public uint    metaSize;
    public uint    contentSize;
    public uint    contentCount;
    public uint    dataBlockCount;
    
    /// <summary>
    /// A fixed four-character inline field, marshalled with the Ansi charset as four bytes.
    /// </summary>
    [MarshalAs(UStr.ByValTStr, SizeConst = 4)]
    public string  reserved;
};

//========================
//	Product
//========================

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct MetaProduct
{
    [MarshalAs(UStr.ByValTStr, SizeConst = 8)]
    public string reserved;
};

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Product
{
    /// <summary>
    /// 商品ID.
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string id;
    
    /// <summary>
    /// 商品名
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string localizedTitle;
    
    /// <summary>
    /// 商品説明
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string localizedDescription;
    
    /// <summary>
    /// 商品の現地通貨込みの金額(Ex:$0.99）
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string localizedPrice;
    
    /// <summary>
    /// 商品の通貨（Ex: USD, JPY）
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string currency;
    
    /// <summary>
    /// 商品の通貨を含まないの金額(Ex 0.99)
    /// </summary>
    public double price; 
};

//========================
//	Purchase
//========================

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct MetaPurchase
{
    // iOS-only
    [MarshalAs(UStr.LPStr)] public string iOSStoreReceipt;
    /// <summary>
    /// UnmanagedType.Bool is a four-byte integer, so any nonzero native value reads as true.
    /// </summary>
    [MarshalAs(UStr.Bool)] public bool iOSDeprecatedReceipt;
    
    [MarshalAs(UStr.ByValTStr, SizeConst = 4)]
    public string reserved;
};

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
public struct Purchase
{
    /// <summary>
    /// 購入時に決められた注文ID
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string orderId;
    
    /// <summary>
    /// 商品ID
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string productId;
    
    /// <summary>
    /// トランザクション情報
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string data;
    
    /// <summary>
    /// 電子署名（Android-only）
    /// </summary>
    [MarshalAs(UStr.LPStr)]
    public string androidSignature;
};
}
