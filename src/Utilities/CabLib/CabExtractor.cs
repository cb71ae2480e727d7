/*
 * Parses a Microsoft cabinet by hand: the header, the optional reserve and chain-name fields, the
 * folder table, then the file table at the offset the header gives. Each folder's data blocks are
 * read and decompressed once, cached by folder index, and each file is cut out of its folder's
 * bytes by offset and size. MSZIP blocks are inflated with DeflateStream after priming it with the
 * last 32 KB of the same folder's output, because a block may refer back into it. A whole folder
 * is held in memory at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace Torritix.SupportAssist.Client.Utilities.CabLib
{
    /// <summary>
    /// Extracts the files of a cabinet (.cab) whose folders are uncompressed or MSZIP.
    /// </summary>
    public class CabExtractor
    {
        /// <summary>
        /// Header flag bits: a previous or next cabinet adds two name strings each, and
        /// ReservePresent adds the reserve size fields.
        /// </summary>
        private const ushort PreviousCabinet = 0x0001;
        private const ushort NextCabinet = 0x0002;
        private const ushort ReservePresent = 0x0004;
        /// <summary>
        /// File attribute bit choosing UTF-8 for the stored name instead of Latin-1.
        /// </summary>
        private const ushort NameIsUtf8 = 0x0080;
        /// <summary>
        /// Values of the low four bits of a folder's compression field.
        /// </summary>
        private const int CompressNone = 0;
        private const int CompressMsZip = 1;
        /// <summary>
        /// Each MSZIP block may refer back up to 32768 bytes into the folder's earlier output.
        /// </summary>
        private const int MsZipWindow = 32768;

        private readonly string _cabPath;

        public CabExtractor(string cabPath)
        {
            _cabPath = cabPath;
        }

        /// <summary>
        /// Extracts every file into the folder, keeping the paths stored in the cabinet. False when
        /// a folder uses a compression not read here (Quantum, LZX); throws for a file that is not
        /// a cabinet.
        /// </summary>
        public bool ExtractCabFilesWithPath(string destinationFolder)
        {
            using (BinaryReader reader = new BinaryReader(File.OpenRead(_cabPath)))
            {
                // The file must start with the four ASCII bytes MSCF; anything else stops before
                // any output is written.
                if (Encoding.ASCII.GetString(reader.ReadBytes(4)) != "MSCF")
                    throw new InvalidDataException(_cabPath + " is not a cabinet file");

                reader.ReadBytes(12); // reserved1, cbCabinet, reserved2
                // Absolute offset of the first file entry, used later to seek past the folder
                // table.
                uint filesOffset = reader.ReadUInt32();
                reader.ReadBytes(6); // reserved3, versionMinor, versionMajor
                ushort folderCount = reader.ReadUInt16();
                ushort fileCount = reader.ReadUInt16();
                ushort flags = reader.ReadUInt16();
                reader.ReadBytes(4); // setID, iCabinet

                int folderReserve = 0, dataReserve = 0;
                // Only with this flag come a 16-bit header reserve size and one-byte per-folder
                // and per-data-block reserve sizes, which later reads skip.
                if ((flags & ReservePresent) != 0)
                {
                    ushort headerReserve = reader.ReadUInt16();
                    folderReserve = reader.ReadByte();
                    dataReserve = reader.ReadByte();
                    reader.ReadBytes(headerReserve);
                }
                // The cabinet and disk names are read only to move the reader past them.
                if ((flags & PreviousCabinet) != 0)
                {
                    ReadString(reader, false);
                    ReadString(reader, false);
                }
                if ((flags & NextCabinet) != 0)
                {
                    ReadString(reader, false);
                    ReadString(reader, false);
                }

                var folders = new List<(uint DataOffset, ushort BlockCount, int Compression)>();
                for (int i = 0; i < folderCount; i++)
                {
                    // Tuple elements are evaluated left to right, matching the on-disk order of
                    // data offset, block count and compression; the mask keeps only the
                    // compression type.
                    folders.Add((reader.ReadUInt32(), reader.ReadUInt16(), reader.ReadUInt16() & 0x000F));
                    reader.ReadBytes(folderReserve);
                }
                // Checked before anything is written, so an unsupported folder leaves the
                // destination untouched.
                if (folders.Exists(folder => folder.Compression != CompressNone && folder.Compression != CompressMsZip))
                    return false;

                // Seeks by the header's offset instead of reading on from the folder table.
                reader.BaseStream.Position = filesOffset;
                var files = new List<(uint Size, uint Offset, ushort Folder, string Name)>();
                for (int i = 0; i < fileCount; i++)
                {
                    uint size = reader.ReadUInt32();
                    uint offset = reader.ReadUInt32();
                    ushort folder = reader.ReadUInt16();
                    reader.ReadBytes(4); // date, time
                    ushort attributes = reader.ReadUInt16();
                    // Date, time and the other attribute bits are read but not applied to the
                    // extracted file.
                    files.Add((size, offset, folder, ReadString(reader, (attributes & NameIsUtf8) != 0)));
                }

                // Folders are decompressed the first time one of their files comes up; for example
                // three files in folder 0 cause one ReadFolder call.
                var folderData = new Dictionary<int, byte[]>();
                foreach (var file in files)
                {
                    if (!folderData.TryGetValue(file.Folder, out byte[] data))
                    {
                        var folder = folders[file.Folder];
                        data = ReadFolder(reader, folder.DataOffset, folder.BlockCount, folder.Compression, dataReserve);
                        folderData[file.Folder] = data;
                    }

                    // Cabinet paths use backslashes; converting them lets nested folders form on
                    // any platform.
                    string target = Path.Combine(destinationFolder, file.Name.Replace('\\', Path.DirectorySeparatorChar));
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    using (FileStream output = File.Create(target))
                    {
                        // The offset counts into the folder's uncompressed bytes: a file at offset
                        // 100 with size 50 takes bytes 100 to 149.
                        output.Write(data, (int)file.Offset, (int)file.Size);
                    }
                }
                return true;
            }
        }

        /// <summary>
        /// Reads a folder's data blocks and returns its uncompressed bytes.
        /// </summary>
        private static byte[] ReadFolder(BinaryReader reader, uint dataOffset, ushort blockCount, int compression, int dataReserve)
        {
            // The data offset is absolute, so the reader may jump back to before the file table.
            reader.BaseStream.Position = dataOffset;
            MemoryStream folder = new MemoryStream();
            for (int i = 0; i < blockCount; i++)
            {
                // The checksum is read only to advance the reader.
                reader.ReadUInt32(); // checksum
                ushort compressedSize = reader.ReadUInt16();
                ushort uncompressedSize = reader.ReadUInt16();
                // Per-block reserve from the header, zero when the reserve flag is clear.
                reader.ReadBytes(dataReserve);
                byte[] block = reader.ReadBytes(compressedSize);

                // Stored blocks are appended as read; their uncompressed size is not consulted.
                if (compression == CompressNone)
                {
                    folder.Write(block, 0, block.Length);
                }
                else
                {
                    // Each MSZIP block starts with "CK" before raw deflate data; a short or
                    // unsigned block aborts the whole extraction.
                    if (block.Length < 2 || block[0] != 'C' || block[1] != 'K')
                        throw new InvalidDataException("MSZIP block without its CK signature");
                    InflateMsZipBlock(block, folder, uncompressedSize);
                }
            }
            return folder.ToArray();
        }

        /// <summary>
        /// An MSZIP block may refer back into the last 32 KB of the folder's output, so a stored
        /// deflate block carrying that window goes before it; the bytes after the window are
        /// appended to the folder's output.
        /// </summary>
        private static void InflateMsZipBlock(byte[] block, MemoryStream previousOutput, int uncompressedSize)
        {
            // The window is the tail of the output so far, capped at 32768; it is zero for a
            // folder's first block, which is inflated without a prefix.
            int windowLength = (int)Math.Min(previousOutput.Length, MsZipWindow);
            MemoryStream input = new MemoryStream();
            if (windowLength > 0)
            {
                // Stored block header: BFINAL 0, BTYPE 00, then LEN and its one's complement.
                input.WriteByte(0);
                // For a 32768-byte window LEN is written as 00 80 and its one's complement as FF
                // 7F.
                input.Write(BitConverter.GetBytes((ushort)windowLength), 0, 2);
                input.Write(BitConverter.GetBytes((ushort)~windowLength), 0, 2);
                // GetBuffer avoids a copy; the slice ends at Length, so spare capacity past the
                // data is never included.
                input.Write(previousOutput.GetBuffer(), (int)previousOutput.Length - windowLength, windowLength);
            }
            // Drops the CK signature so the block's deflate data directly follows the primed
            // window.
            input.Write(block, 2, block.Length - 2);
            input.Position = 0;

            // Inflating yields the window again, then this block's bytes: a 32768-byte window and
            // a 20000-byte block need 52768 bytes.
            byte[] output = new byte[windowLength + uncompressedSize];
            using (DeflateStream inflater = new DeflateStream(input, CompressionMode.Decompress))
            {
                // ReadExactly throws when the stream ends early, so a block shorter than its
                // declared size aborts the extraction.
                inflater.ReadExactly(output, 0, output.Length);
            }
            // Only the new bytes are appended, since the replayed window is already in the
            // folder's output.
            previousOutput.Write(output, windowLength, uncompressedSize);
        }

        /// <summary>
        /// Consumes bytes up to and including the terminating zero; Latin-1 maps each byte to one
        /// character.
        /// </summary>
        private static string ReadString(BinaryReader reader, bool utf8)
        {
            List<byte> bytes = new List<byte>();
            for (byte b = reader.ReadByte(); b != 0; b = reader.ReadByte())
            {
                bytes.Add(b);
            }
            return (utf8 ? Encoding.UTF8 : Encoding.Latin1).GetString(bytes.ToArray());
        }
    }
}
