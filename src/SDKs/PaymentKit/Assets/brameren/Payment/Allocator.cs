/*
 * Copies a native result block into managed data and then frees it. A header gives sizes and
 * counts, and a metadata struct and fixed-stride records are read out. Then each listed data
 * block, the pointer table and the block itself are released, so a pointer can be wrapped only
 * once.
 */
using System;
using System.Runtime.InteropServices;

namespace brameren.Payment
{
public class Allocator<MetaData,ContentType>
{
    public Allocator(System.IntPtr ptr)
    {
          System.IntPtr container = ptr;

          Header header = (Header)Marshal.PtrToStructure(
                  container, typeof(Header));

          container += (int)header.headerSize;
          this.Meta = (MetaData)Marshal.PtrToStructure(
                  container, typeof(MetaData));

          container += (int)header.metaSize;

          this.Contents = new ContentType[header.contentCount];
          for (int i = 0; i < header.contentCount; ++i) {
                  // The stride comes from the header, not from Marshal.SizeOf: with contentSize
                  // 48, record 2 starts 96 bytes after the metadata.
                  IntPtr p = container + (int)header.contentSize * i;
                  this.Contents[i] = (ContentType)Marshal.PtrToStructure(
                          p, typeof(ContentType));
          }

          for (int i = 0; i < header.dataBlockCount; ++i) {
                  IntPtr p = header.dataBlock + IntPtr.Size * i;
                  Marshal.FreeHGlobal(Marshal.ReadIntPtr(p));
          }

          Marshal.FreeHGlobal(header.dataBlock);
          Marshal.FreeHGlobal(ptr);
    }

    public MetaData Meta { get; protected set; }
    public ContentType[] Contents { get; protected set; }
    public int Length { get { return this.Contents.Length; } }
    public ContentType this[int index] { get { return this.Contents[index]; } }
}
}
