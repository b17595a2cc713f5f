/*
 * Builds one of eight fixed 65-byte tables in a caller-supplied array, selected by a block index
 * from 0 to 7. The array is first reset by ZeroBuffer. The chosen table is then written byte by
 * byte, and every case sets indices 0 through 64. Two pieces of class-level state are involved.
 * CurrentTable decides whether WriteKeysAtEnd overlays keys on the table just built, and Blocks
 * receives an independent 65-byte copy when one is requested. The same array is returned, so
 * callers can use either the return value or their original reference.
 */
using System;

namespace Nordeza
{
    public static partial class Operations
    {
        /// <summary>
        /// Mutates buffer in place and returns that same reference, not a new array. Each case
        /// writes indices 0 to 64, so buffer needs at least 65 elements or an
        /// IndexOutOfRangeException is thrown partway through filling. A keyBlock outside 0 to 7
        /// matches no case: the array keeps only what ZeroBuffer left, but the key-write check and
        /// the optional copy still run. skipKeyWrite suppresses the key overlay even for the
        /// current table's block. storeCopy appends a snapshot to Blocks.
        /// </summary>
        internal static byte[] FillKeyBlock(byte[] buffer, int keyBlock, Boolean skipKeyWrite = false, Boolean storeCopy = false)
        {
            // Runs before the switch, so positions that no case writes carry ZeroBuffer's result.
            // That covers any index past 64 in a longer array, and the whole array when keyBlock
            // matches no case.
            ZeroBuffer(buffer);

            // Every case lays out sixteen four-byte groups at offsets 0 to 60, followed by one
            // lone byte at offset 64. Most groups only set their fourth byte, but several tables
            // also set an earlier byte in some groups, so edit values by index and not by group
            // position.
            switch (keyBlock)
            {
                // table 1 (keyblock 0)
                case 0:

                    // The assignments are listed in index order and cover every position from 0 to
                    // 64. A changed value has to stay at the same index, because the key overlay
                    // and the stored copy both work on this exact layout.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0xe0;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0xe1;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x39;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x2b;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x35;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x29;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0xe3;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x1d;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x04;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x14;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x1e;

                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x64;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0xe2;

                    buffer[52] = 0x00;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x1b;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x16;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x1a;

                    // The trailing byte at index 64 sits outside the sixteen groups. It is the
                    // reason the required length is 65 rather than 64, and it is also why the
                    // stored copy below takes 65 bytes.
                    buffer[64] = 0x00;

                    // Without this break the case would not compile, since C# forbids falling
                    // through from one non-empty case into the next.
                    break;

                // table 2 (keyblock 1)
                case 1:

                    // In this table every group sets only its fourth byte, and the group at offset
                    // 32 is entirely zero.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x1f;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0x3a;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x91;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x06;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x07;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x08;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0x20;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x3b;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x00;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x19;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x09;

                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x15;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0x21;

                    buffer[52] = 0x00;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x3c;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x2c;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x05;

                    buffer[64] = 0x00;
                    break;

                // table 3 (keyblock 2)
                case 2:

                    // Its groups are written the same way as the other tables. The groups at
                    // offsets 40 and 44 are simply not separated by a blank line, and each still
                    // covers four indices.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x0a;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0x17;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x22;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x3d;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0xe1;

                    // The first byte of this group is nonzero, unlike most groups in this table,
                    // so all four bytes here carry a value.
                    buffer[20] = 0x04;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x11;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0x0b;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x1c;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x23;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x3e;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x00;
                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x10;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0x0d;

                    buffer[52] = 0x00;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x18;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x24;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x3f;

                    buffer[64] = 0x00;
                    break;

                // table 4 (keyblock 3)
                case 3:

                    // Every group sets only its fourth byte except the group at offset 48, which
                    // uses its second byte instead and leaves its fourth byte zero.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x90;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0x36;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x0e;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x0c;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x25;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x40;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0xe6;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x37;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x0f;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x12;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x26;

                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x41;

                    buffer[48] = 0x00;
                    // Within the group at offset 48, this is the only nonzero byte in this table
                    // that falls outside a fourth-byte position.
                    buffer[49] = 0x02;
                    buffer[50] = 0x00;
                    buffer[51] = 0x00;

                    buffer[52] = 0x00;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x38;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x33;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x13;

                    buffer[64] = 0x00;
                    break;

                // table 5 (keyblock 4)
                case 4:

                    // Several groups in this table set their first byte as well as their fourth.
                    // This table is also the only one whose trailing byte at index 64 is nonzero.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x27;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0x42;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x65;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0xe1;

                    // The first byte of the group at offset 16 is nonzero. The same holds for the
                    // groups at offsets 36 and 44 and for the trailing byte at 64.
                    buffer[16] = 0x1e;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x34;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x2f;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0x2d;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x43;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0xe1;

                    buffer[36] = 0x20;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0xe5;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0xe1;

                    buffer[44] = 0x1f;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x30;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0x2e;

                    buffer[52] = 0x00;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x44;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0xe4;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0xe1;

                    // Among the eight tables, only this one writes a nonzero value to index 64. In
                    // all the others that byte stays zero.
                    buffer[64] = 0x21;
                    break;

                // table 6 (keyblock 5)
                case 5:

                    // The groups at offsets 24, 28 and 52 set their first byte as well as their
                    // fourth.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x28;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0x31;

                    buffer[8] = 0x00;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x2a;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x45;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x50;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0xe1;

                    // Both this group and the next have their first byte set. Reordering these
                    // assignments across indices would change the table.
                    buffer[24] = 0x22;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0xe1;

                    buffer[28] = 0x23;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x4c;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x49;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x46;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x51;

                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0x52;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0xe1;

                    buffer[52] = 0x24;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x4d;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x4a;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x47;

                    buffer[64] = 0x00;
                    break;

                // table 7 (keyblock 6)
                case 6:

                    // The groups at offsets 8, 12 and 52 have their first byte set, and the group
                    // at offset 44 uses its second byte.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x4f;

                    buffer[4] = 0x00;
                    buffer[5] = 0x00;
                    buffer[6] = 0x00;
                    buffer[7] = 0xe1;

                    buffer[8] = 0x25;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0xe1;

                    buffer[12] = 0x26;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x4e;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x4b;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x48;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0x62;

                    buffer[28] = 0x00;
                    buffer[29] = 0x00;
                    buffer[30] = 0x00;
                    buffer[31] = 0x59;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x5c;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0x5f;

                    buffer[40] = 0x00;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x53;

                    buffer[44] = 0x00;
                    // This group sets its second byte in addition to its fourth, which is the only
                    // such case in this table.
                    buffer[45] = 0x03;
                    buffer[46] = 0x00;
                    buffer[47] = 0xea;

                    buffer[48] = 0x00;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0xe1;

                    buffer[52] = 0x05;
                    buffer[53] = 0x00;
                    buffer[54] = 0x00;
                    buffer[55] = 0x5a;

                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x5d;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x60;

                    buffer[64] = 0x00;
                    break;

                // table 8 (keyblock 7)
                case 7:

                    // This table sets first or second bytes in several groups. Its last two
                    // groups, at offsets 56 and 60, are entirely zero.
                    buffer[0] = 0x00;
                    buffer[1] = 0x00;
                    buffer[2] = 0x00;
                    buffer[3] = 0x54;

                    buffer[4] = 0x00;
                    buffer[5] = 0x03;
                    buffer[6] = 0x00;
                    buffer[7] = 0x83;

                    buffer[8] = 0x01;
                    buffer[9] = 0x00;
                    buffer[10] = 0x00;
                    buffer[11] = 0x63;

                    buffer[12] = 0x00;
                    buffer[13] = 0x00;
                    buffer[14] = 0x00;
                    buffer[15] = 0x5b;

                    buffer[16] = 0x00;
                    buffer[17] = 0x00;
                    buffer[18] = 0x00;
                    buffer[19] = 0x5e;

                    buffer[20] = 0x00;
                    buffer[21] = 0x00;
                    buffer[22] = 0x00;
                    buffer[23] = 0x61;

                    buffer[24] = 0x00;
                    buffer[25] = 0x00;
                    buffer[26] = 0x00;
                    buffer[27] = 0x55;

                    buffer[28] = 0x00;
                    buffer[29] = 0x03;
                    buffer[30] = 0x00;
                    buffer[31] = 0xcd;

                    buffer[32] = 0x00;
                    buffer[33] = 0x00;
                    buffer[34] = 0x00;
                    buffer[35] = 0x58;

                    buffer[36] = 0x00;
                    buffer[37] = 0x00;
                    buffer[38] = 0x00;
                    buffer[39] = 0xe1;

                    buffer[40] = 0x06;
                    buffer[41] = 0x00;
                    buffer[42] = 0x00;
                    buffer[43] = 0x57;

                    buffer[44] = 0x00;
                    buffer[45] = 0x00;
                    buffer[46] = 0x00;
                    buffer[47] = 0xe1;

                    buffer[48] = 0x07;
                    buffer[49] = 0x00;
                    buffer[50] = 0x00;
                    buffer[51] = 0x56;

                    buffer[52] = 0x00;
                    buffer[53] = 0x03;
                    buffer[54] = 0x00;
                    buffer[55] = 0xe2;

                    // These two groups and the trailing byte are written as zero explicitly, even
                    // though the table has nothing to put there, so the case still covers all 65
                    // indices.
                    buffer[56] = 0x00;
                    buffer[57] = 0x00;
                    buffer[58] = 0x00;
                    buffer[59] = 0x00;

                    buffer[60] = 0x00;
                    buffer[61] = 0x00;
                    buffer[62] = 0x00;
                    buffer[63] = 0x00;

                    buffer[64] = 0x00;
                    break;
            }

            // write the configured keys into the current table's block
            if (!skipKeyWrite && CurrentTable != null)
            {
                // The key overlay runs only after the switch, so its writes are never overwritten
                // by the fixed table bytes. The && short-circuits, so CurrentTable.keyBlock is
                // read only when CurrentTable is not null. For example, if CurrentTable.keyBlock
                // is 3, a call with keyBlock 3 and default flags gets keys written, while a call
                // with keyBlock 2 does not.
                if (keyBlock == CurrentTable.keyBlock)
                {
                    // This receives the same array that the table was just written into, so
                    // anything it changes is visible to the caller. If storeCopy is set, those
                    // changes are captured in the stored copy as well.
                    WriteKeysAtEnd(buffer);
                }
            }

            // The copy is taken after the optional key write, so the stored snapshot matches
            // exactly what the caller receives at the moment of return.
            if (storeCopy)
            {
                // store a copy of the block
                byte[] temp = new byte[65];
                // Copies exactly indices 0 to 64 into a fresh array, so later changes to buffer do
                // not reach the stored block. If buffer were shorter than 65, Array.Copy would
                // throw an ArgumentException. That can only happen here when keyBlock matches no
                // case, because otherwise the switch would already have failed on the short array.
                Array.Copy(buffer, temp, 65);
                // Each call with storeCopy appends a new entry, even when the same keyBlock was
                // stored before. Repeated calls therefore accumulate duplicate snapshots in
                // Blocks.
                Blocks.Add(temp);
            }

            // This is the same reference that was passed in. Returning it allows the call to be
            // chained, but no separate array is produced.
            return buffer;
        }
    }
}
