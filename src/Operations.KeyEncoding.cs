/*
 * Encodes key assignments into the 65-byte configuration blocks and looks up key-code table
 * entries. LoadBlock fetches a block from Blocks and lets WriteKeys patch the four bytes that
 * belong to CurrentTable. When WriteKeys has set blockDirty, LoadBlock puts a copy of the block
 * into Blocks. What gets written depends on shared static state, checked in a fixed order:
 * IsSuspended first, then how many PressKeys there are, then CurrentEffect as the fallback. The
 * Find methods return the first AllTables entry that matches the given fields, or null.
 */
using System;
using System.Linq;

namespace Nordeza
{
    public static partial class Operations
    {
        #region Encode / Decode
        /// <summary>
        /// The array returned is the one fetched from Blocks. When blockDirty was set,
        /// Blocks[keyBlock] is replaced by a copy, so later edits to the returned array no longer
        /// reach Blocks. dontModify appends one more copy, which grows Blocks past its usual eight
        /// entries.
        /// </summary>
        internal static byte[] LoadBlock(byte[] tmpBlock, int keyBlock, bool dontChange = false, bool dontModify = false)
        {
            tmpBlock = Blocks[keyBlock];

            if (CurrentTable != null)
            {
                // Only the block that holds the current table's slot is patched. For any other
                // block, a blockDirty left over from an earlier write still triggers the copy
                // below.
                if (keyBlock == CurrentTable.keyBlock)
                {
                    WriteKeys(tmpBlock);
                }
                if (blockDirty)
                {
                    byte[] tmpByte = new byte[65];
                    Array.Copy(tmpBlock, tmpByte, 65);
                    Blocks[keyBlock] = tmpByte;
                    blockDirty = false;
                }
            }

            if (dontModify == true)
            {
                byte[] tmpByte = new byte[65];
                Array.Copy(tmpBlock, tmpByte, 65);
                Blocks.Add(tmpByte);
            }

            return tmpBlock;
        }

        /// <summary>
        /// key only chooses the block. The bytes written, and their offset, come from CurrentTable.
        /// </summary>
        internal static byte[] GetTableBlock(Shared.keyCodeTable key)
        {
            byte[] tmpBlock = Blocks[key.keyBlock];
            WriteKeys(tmpBlock);
            return tmpBlock;
        }

        internal static void WriteKeys(byte[] tmpBlock)
        {
            // Each block holds sixteen four-byte slots after byte 0. For keyBlockPos 17 in
            // keyBlock 1, 68 - 64 + 1 gives offset 5, so the slot spans bytes 5 to 8.
            int position = (CurrentTable.keyBlockPos * 4) - (CurrentTable.keyBlock * 64);++position;

            // A suspended state wins over pressed keys and is used only once: the table's own four
            // bytes are restored and the flag is cleared.
            if (IsSuspended)
            {
                tmpBlock[position] = CurrentTable.byte1;
                tmpBlock[position + 1] = CurrentTable.byte2;
                tmpBlock[position + 2] = CurrentTable.byte3;
                tmpBlock[position + 3] = CurrentTable.byte4;
                IsSuspended = false;
                blockDirty = true;
                return;
            }

            if (PressKeys != null)
            {
                // A single key is placed in the middle of the slot. For offset 5, bytes 6 and 8
                // are zeroed, byte 7 gets the key code, and byte 5 is left as it was.
                if (PressKeys.Count() == 1)
                {
                    position += 2;
                    tmpBlock[position - 1] = 0;
                    tmpBlock[position] = PressKeys[0].RIOKey.keyCode;
                    tmpBlock[position + 1] = 0;
                    IsRunning = false;
                    blockDirty = true;
                    return;
                }
            }

            if (PressKeys != null && PressKeys.Count() > 1)
            {
                // Several keys are written one byte each, starting at the slot's second byte;
                // three keys from offset 5 fill bytes 6 to 8.
                ++position;
                foreach (Shared.pressKey key in PressKeys)
                {
                    tmpBlock[position] = key.RIOKey.keyCode;
                    ++position;
                }
                blockDirty = true;
                return;
            }

            // With no suspension and no pressed keys, the slot takes the four bytes of
            // CurrentEffect.
            tmpBlock[position] = CurrentEffect.byte0;
            tmpBlock[position + 1] = CurrentEffect.byte1;
            tmpBlock[position + 2] = CurrentEffect.byte2;
            tmpBlock[position + 3] = CurrentEffect.byte3;
            blockDirty = true;
        }

        /// <summary>
        /// Uses the same slot arithmetic as WriteKeys but aligns keys toward the slot's end and
        /// never sets blockDirty. Here several pressed keys are checked before the suspended state.
        /// For keyBlockPos 17 in keyBlock 1 the starting position is 7.
        /// </summary>
        internal static void WriteKeysAtEnd(byte[] tmpBlock)
        {
            int position = (CurrentTable.keyBlockPos * 4) - (CurrentTable.keyBlock * 64); position += 3;
            if (PressKeys != null)
            {
                if (PressKeys.Count() > 1)
                {
                    // In the example this starts at offset 6, with one byte per key.
                    position -= 1;
                    foreach (Shared.pressKey key in PressKeys)
                    {
                        tmpBlock[position] = key.RIOKey.keyCode;
                        ++position;
                    }
                    return;
                }
            }

            if (IsSuspended)
            {
                // Steps back to the slot's first byte, offset 5 in the example, so the four table
                // bytes fill the whole slot.
                position -= 2;
                tmpBlock[position] = CurrentTable.byte1;
                tmpBlock[position + 1] = CurrentTable.byte2;
                tmpBlock[position + 2] = CurrentTable.byte3;
                tmpBlock[position + 3] = CurrentTable.byte4;
                IsSuspended = false;
                return;
            }

            // In the remaining case only the first key's code is written, at offset 7 in the
            // example, and the other slot bytes are left unchanged.
            tmpBlock[position] = PressKeys[0].RIOKey.keyCode;
        }
        #endregion

        #region keyCode searcher
        /// <summary>
        /// A negative position returns null without searching. If entries share a value, the first
        /// one in AllTables order wins.
        /// </summary>
        internal static Shared.keyCodeTable FindTableById(int keyBlockPos)
        {
            Shared.keyCodeTable result = null;
            if (keyBlockPos >= 0) result = AllTables.Where(a => a.keyBlockPos == keyBlockPos).FirstOrDefault();
            return result;
        }

        internal static Shared.keyCodeTable FindTableByName(string winKeyName)
        {
            Shared.keyCodeTable result = null;
            // An empty name returns null without searching.
            if (winKeyName != "") result = AllTables.Where(a => a.winKeyName == winKeyName).FirstOrDefault();
            return result;
        }

        internal static Shared.keyCodeTable FindTableByCode(int nameDec, bool fixExtended)
        {
            Shared.keyCodeTable result = null;
            if (nameDec >= 0) result = AllTables.Where(a => a.nameDec == nameDec).FirstOrDefault();
            return result;
        }

        internal static Shared.keyCodeTable FindTableByValue(byte keyCode, bool fixExtended)
        {
            Shared.keyCodeTable result = AllTables.Where(a => a.keyCode == keyCode).FirstOrDefault();
            return result;
        }

        internal static Shared.keyCodeTable FindTableByPosition(int keyBlock, int keyBlockPos)
        {
            // Both the block and the position must match; if nothing matches, the result is null.
            Shared.keyCodeTable result = AllTables.Where(a => a.keyBlock == keyBlock && a.keyBlockPos == keyBlockPos).FirstOrDefault();
            return result;
        }
        #endregion
    }
}
