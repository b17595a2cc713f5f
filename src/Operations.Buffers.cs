/*
 * Converts key settings and macros to and from the raw byte buffers of a device. Each key block
 * has 16 slots of four bytes each, and a macro is packed into three 65-byte packets. GetAllKeys
 * runs ParseKeyBlock over the eight shared Blocks and sorts each slot into an effect, a macro
 * reference, a single remap or a key combination. BuildMacroBuffers calls WriteMacroKey for each
 * key to write pairs of an action or delay byte and a key code, and ParseMacroKeys reads that
 * layout back into keys with separate delay entries. Key names and codes are looked up in the
 * shared AllTables.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Collections.Generic;
using System.Linq;
using Nordeza.Shared;
using Syncfusion.Windows.Forms.Tools;

namespace Nordeza
{
    public static partial class Operations
    {
        /// <summary>
        /// Clears the report slot for the block, then writes each key's color into the group buffer
        /// chosen by that key's own keyBlock. It returns true whatever the keys contain.
        /// </summary>
        internal static bool WriteKeyBlock(int blockIndex, List<pressKey> keys)
        {
            bool result = true;
            // The slot is cleared first, so keys not in the list keep no color from an earlier
            // write to this block.
            ClearReportSlot(blockIndex);
            foreach (pressKey key in keys)
            {
                SetKeyColor(KeyBlockGroups[blockIndex][key.RIOKey.keyBlock], key);
            }
            return result;
        }

        /// <summary>
        /// A null key leaves the buffer unchanged. keyBlockPos minus keyBlock*16 gives the slot
        /// inside the block, and each slot is four bytes wide. For example, keyBlockPos 37 in
        /// keyBlock 2 gives slot 5 and offset 20, so red, green and blue go to bytes 22, 23 and 24.
        /// </summary>
        internal static void SetKeyColor(byte[] buffer, pressKey pressedKey)
        {
            if (pressedKey != null)
            {
                int offset = (pressedKey.RIOKey.keyBlockPos - (pressedKey.RIOKey.keyBlock * 16)) * 4;
                buffer[offset + 2] = (byte)pressedKey.Red;
                buffer[offset + 3] = (byte)pressedKey.Green;
                buffer[offset + 4] = (byte)pressedKey.Blue;
            }
        }

        /// <summary>
        /// Zeroes the shared InputReports and writes the macro header into the first packet. Only
        /// the first key sets position, so the three header bytes are the only bytes this loop
        /// stores.
        /// </summary>
        internal static bool WriteMacroBuffers(List<pressMacroKey> macroKeys)
        {
            bool result = true;
            ClearInputReports();
            int packet = 0;
            int position = 0;
            int index = 0;
            while (index < macroKeys.Count())
            {
                pressMacroKey macroKey = macroKeys.ElementAt(index);
                if (position == 0)
                {
                    InputReports[packet][position] = 0;
                    position++;
                    InputReports[packet][position] = 0;
                    position++;
                    // The loop count always comes from the first key in the list, whichever key is
                    // being processed.
                    InputReports[packet][position] = (byte)macroKeys[0].loop;
                    position++;
                }
                else if (position > 64)
                {
                    packet++;
                    position = 0;
                }
                if (macroKey.ellapsedDelay == 0 && index > 0)
                {
                    if (macroKeys.ElementAt(index - 1) != null)
                    {
                        int delay = macroKeys.ElementAt(index - 1).ellapsedDelay;
                        if (delay > 0)
                        {
                            IntToHex(delay);
                        }
                    }
                }
                index++;
            }
            return result;
        }

        /// <summary>
        /// Makes three zeroed 65-byte packets. Entries with a nonzero ellapsedDelay are never
        /// written on their own: their delay is handed to the key entry after them as hex text.
        /// Each key then takes two or more bytes, starting after a three-byte header in packet 0.
        /// </summary>
        internal static List<byte[]> BuildMacroBuffers(List<pressMacroKey> macroKeys)
        {
            List<byte[]> buffers = new List<byte[]>();
            byte[] packetBuffer = null;
            packetBuffer = new byte[65];
            buffers.Add(packetBuffer);
            packetBuffer = new byte[65];
            buffers.Add(packetBuffer);
            packetBuffer = new byte[65];
            buffers.Add(packetBuffer);

            int packet = 0;
            int position = 0;
            string delayHex = "";
            bool isLongDelayUp = false;
            pressMacroKey previousKey = null;
            for (int index = 0; index < macroKeys.Count(); index++)
            {
                pressMacroKey macroKey = macroKeys.ElementAt(index);
                delayHex = "";
                // Only packet 0 gets the header (two zero bytes, then the loop count). Later
                // packets start writing at index 1, so their byte 0 stays zero.
                if (position == 0)
                {
                    buffers[packet][position] = 0;
                    position++;
                    buffers[packet][position] = 0;
                    position++;
                    buffers[packet][position] = (byte)macroKeys[0].loop;
                    position++;
                }
                else if (position > 61)
                {
                    packet++;
                    position = 1;
                }
                // A nonzero ellapsedDelay marks a delay entry, which is skipped here. Its value is
                // read back when the next key sees it as the entry before it.
                if (macroKey.ellapsedDelay == 0)
                {
                    if (index > 0)
                    {
                        if (macroKeys.ElementAt(index - 1) != null)
                        {
                            int delay = macroKeys.ElementAt(index - 1).ellapsedDelay;
                            if (delay > 0)
                            {
                                delayHex = IntToHex(delay);
                            }
                        }
                    }
                    byte[] currentBuffer = buffers[packet];
                    WriteMacroKey(ref position, ref currentBuffer, macroKey, 0, delayHex, previousKey, ref isLongDelayUp);
                    // Cleared after every key, so a long-delay flag set by WriteMacroKey only
                    // refers to the key just written.
                    isLongDelayUp = false;
                }
            }
            return buffers;
        }

        /// <summary>
        /// Writes one key at position and moves position past the bytes it wrote. Nothing is
        /// written if the key is null or its keyString matches no table entry. With no delay, it
        /// writes action 1 for down or 129 for up, then the key code. With a delay, the first byte
        /// carries both direction and delay, and long delays add extra bytes after the key code.
        /// </summary>
        internal static void WriteMacroKey(ref int position, ref byte[] buffer, pressMacroKey macroKey, int mode, string delayHex, pressMacroKey previousKey, ref bool isLongDelayUp)
        {
            byte keyAction = 0;
            byte delayByte = 0;
            bool hasDelay = false;

            if (macroKey != null)
            {
                keyCodeTable keyEntry = AllTables.Where(a => a.winKeyName == macroKey.keyString).FirstOrDefault();
                if (keyEntry != null)
                {
                    // delayHex is parsed back into an int so it can be compared with the 126 limit
                    // for the short form.
                    if (delayHex != "")
                    {
                        int hexIndex = 0;
                        int hexStep = 2;
                        int delay = HexToInt(delayHex);
                        bool needsDelayBytes = true;
                        // Delays above 126 do not fit in seven bits. The first byte becomes the
                        // marker 255 for a key up or 127 for a key down, and the real value is
                        // written after the key code.
                        if (delay > 126)
                        {
                            hasDelay = true;
                            if (macroKey.direction == CommonStrings.arrUp)
                            {
                                delayByte = 255;
                                isLongDelayUp = true;
                            }
                            else
                            {
                                delayByte = 127;
                            }
                        }
                        else
                        {
                            // Short delays put the value in the low seven bits of the first byte,
                            // and the high bit means key up. For example, a delay of 50 gives 50
                            // for a down key and 178 for an up key. needsDelayBytes is only
                            // cleared on the up path, where no bytes follow.
                            hasDelay = true;
                            if (macroKey.direction == CommonStrings.arrDown)
                            {
                                delayByte = (byte)delay;
                            }
                            else
                            {
                                delay = delay + 128;
                                delayByte = (byte)delay;
                                needsDelayBytes = false;
                            }

                        }
                        if (!hasDelay)
                        {
                            if (macroKey.direction == CommonStrings.arrDown)
                            {
                                keyAction = 1;//Key Down dec = 1

                            }
                            else
                            {
                                keyAction = 129;//Key up, dec = 129
                            }
                        }
                        if (hasDelay)
                        {
                            buffer[position] = delayByte;
                            position++;
                            buffer[position] = (byte)keyEntry.keyCode;
                            position++;
                        }
                        // The long-delay value is written as big-endian bytes from the hex text.
                        // Odd-length text gets a leading zero, so "12C" becomes "012C" and writes
                        // 0x01, 0x2C. Two-digit text such as "FF" is preceded by a 0 byte, so at
                        // least two bytes always follow the key code.
                        if ((delay > 126) && needsDelayBytes)
                        {//has delay and an ascii param - export bytes
                            if (delayHex.Length % 2 != 0)
                            {
                                delayHex = "0" + delayHex;
                            }
                            if (delayHex.Length == 2)
                            {
                                buffer[position] = (byte)0;
                                position++;
                            }
                            while (hexIndex < delayHex.Length)
                            {
                                byte value = Convert.ToByte(Convert.ToInt32(delayHex.Substring(hexIndex, hexStep), 16));
                                buffer[position] = value;
                                position++;
                                hexIndex = hexIndex + hexStep;
                            }
                        }
                    }
                    else
                    {
                        if (macroKey.direction == CommonStrings.arrDown)
                        {
                            keyAction = 1;//Key Down dec = 1

                        }
                        else
                        {
                            keyAction = 129;//Key up, dec = 129
                        }
                        buffer[position] = keyAction;
                        position++;
                        buffer[position] = (byte)keyEntry.keyCode;
                        position++;
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds a macro list from the three packets written by BuildMacroBuffers. Each pair is
        /// an action or delay byte and a key code. A pair with a delay produces a delay entry
        /// followed by a key entry with the same key name. Entries are numbered in order from 1,
        /// and unknown key codes are skipped.
        /// </summary>
        internal static List<pressMacroKey> ParseMacroKeys(List<byte[]> buffers)
        {
            int packetIndex = 0;
            byte thirdByte = 0, action = 0, delayLow = 0;
            int keyCount = 0;
            int loopCount = buffers[0][1];
            bool hasLongDelay = false;
            int position = 3;
            bool isEnd = false;

            int extraBytes = 0;

            int longDelay = 0;
            int actionValue = 0;
            byte loopHigh = buffers[0][1];
            byte loopLow = buffers[0][2];
            thirdByte = buffers[0][2];
            // The loop count is built from bytes 1 and 2 as high and low parts by joining their
            // hex text and parsing it. thirdByte also reads byte 2, so the empty test below checks
            // two bytes.
            loopCount = HexToInt(IntToHex(loopHigh) + IntToHex(loopLow));
            List<pressMacroKey> result = new List<pressMacroKey>();
            // Bytes 1 and 2 both 255, or both 0, mean no macro is stored, so an empty list is
            // returned.
            if (((loopHigh == 255) && (loopLow == 255)) && (thirdByte == 255) || ((loopHigh == 0) && (loopLow == 0) && (thirdByte == 0)))
            {
                return result;
            }
            while ((packetIndex < 3) && !isEnd)
            {
                // This matches the writer, which moves to the next packet at index 1 once position
                // passes 61. After packet 2 the loop stops even without an end marker.
                if (position > 61)
                {
                    packetIndex++;
                    position = 1;
                    continue;
                }
                hasLongDelay = false;
                extraBytes = 0;
                actionValue = 0;
                // A zero action byte followed by a zero key code marks the end of the macro.
                if ((buffers[packetIndex][position] == 0))
                {
                    if (buffers[packetIndex][position + 1] == 0)
                    {
                        isEnd = true;
                        break;
                    }
                }
                action = buffers[packetIndex][position];
                byte keyCodeByte = buffers[packetIndex][position + 1];
                if (keyCodeByte != 0)
                {
                    pressMacroKey macroKey = new pressMacroKey();
                    // Only the first pair after the header carries the loop count.
                    if (packetIndex == 0 && position == 3)
                    {
                        macroKey.loop = loopCount;
                    }
                    if ((action == 1))
                    {//down key def
                        macroKey.direction = CommonStrings.arrDown;
                    }
                    else if ((action == 129))
                    {//up key def
                        macroKey.direction = CommonStrings.arrUp;
                    }
                    else
                    {
                        // Other action bytes carry a delay. The high bit gives the direction and
                        // the low seven bits give the delay. A value of 127 in the low bits means
                        // the real delay is in the two bytes after the key code.
                        if ((action < 128))
                        {
                            macroKey.direction = CommonStrings.arrDown;
                        }
                        else
                        {
                            macroKey.direction = CommonStrings.arrUp;
                        }
                        // For example, action 178 gives a key up with a delay of 50, and action
                        // 255 gives a key up with a long delay.
                        actionValue = action & 127;
                        if (actionValue > 126)
                        {
                            hasLongDelay = true;
                        }
                        if (hasLongDelay)
                        {
                            byte delayHigh = buffers[packetIndex][position + 2];
                            delayLow = buffers[packetIndex][position + 3];
                            longDelay = HexToInt(IntToHex(delayHigh) + IntToHex(delayLow));
                            extraBytes = 2;
                        }
                    }
                    // Unknown key codes are dropped, but position still advances by the pair and
                    // any delay bytes, so parsing stays aligned.
                    keyCodeTable keyEntry = AllTables.Where(a => a.keyCode == keyCodeByte).FirstOrDefault();
                    if (keyEntry != null)
                    {
                        // actionValue is 0 for the plain 1 and 129 actions, so only delayed pairs
                        // add a separate delay entry before the key.
                        if (actionValue > 0)
                        {
                            keyCount++;
                            pressMacroKey delayKey = new pressMacroKey();
                            delayKey.keyString = keyEntry.winKeyName;
                            delayKey.index = keyCount;
                            if (hasLongDelay)
                            {
                                delayKey.ellapsedDelay = longDelay;
                            }
                            else
                            {
                                delayKey.ellapsedDelay = actionValue;
                            }
                            result.Add(delayKey);
                        }
                        keyCount++;
                        macroKey.keyString = keyEntry.winKeyName;
                        macroKey.index = keyCount;
                        result.Add(macroKey);
                    }
                }
                // Each pair is two bytes, plus two more when a long delay follows.
                position = position + 2 + extraBytes;
            }
            return result;
        }

        internal static void ClearBuffer(byte[] buffer)
        {
            for (int index = 0; index < buffer.Length; index++)
            {
                buffer[index] = 0;
            }
        }

        /// <summary>
        /// Returns the first entry in MacroEffects whose four bytes all match, or null if none
        /// does.
        /// </summary>
        internal static macroEffect FindMacroEffect(byte byte0, byte byte1, byte byte2, byte byte3)
        {
            return MacroEffects.Where(a => a.byte0 == byte0 && a.byte1 == byte1 && a.byte2 == byte2 && a.byte3 == byte3).FirstOrDefault();
        }

        /// <summary>
        /// Reads 16 four-byte slots from offsets 1, 5, …, 61, and maps slot n to key position
        /// blockIndex*16+n. Slots with no table entry at that position are skipped. The tests run
        /// in this order: a known effect, then a macro reference, then a single remap, then a
        /// combination. Each slot yields at most one key. Slots that hold the key's own default are
        /// left out.
        /// </summary>
        internal static List<pressKey> ParseKeyBlock(byte[] block, int blockIndex)
        {
            List<pressKey> keys = new List<pressKey>();
            int offset = 1;
            int slot = 0;
            while (offset < 64)
            {
                keyCodeTable keyEntry;

                int keyPosition = blockIndex * 16 + slot;
                keyEntry = FindTableByPosition(blockIndex, keyPosition);
                if (keyEntry != null)
                {
                    macroEffect effect = FindMacroEffect(block[offset], block[offset + 1], block[offset + 2], block[offset + 3]);
                    if (effect != null)
                    {
                        pressKey effectKey = new pressKey();
                        effectKey.RIOKey = keyEntry;
                        effectKey.macroType = macroType.basic;
                        effectKey.macroAction = effect;
                        keys.Add(effectKey);
                    }
                    else if (block[offset] == 4 && block[offset + 1] == 1)
                    {
                        pressKey macroKey = new pressKey();
                        macroKey.RIOKey = keyEntry;
                        macroKey.macroType = macroType.macro;
                        macroKey.macroIndex = block[offset + 2];
                        keys.Add(macroKey);
                    }
                    else if (block[offset + 1] == 0 && block[offset + 2] != 0 && block[offset + 3] == 0)
                    {//Single Remapped key   
                        // A single code equal to the key's own code is its default mapping, so it
                        // is not reported as a remap.
                        if (block[offset + 2] != keyEntry.keyCode)
                        {
                            pressKey remapKey = new pressKey();
                            remapKey.RIOKey = keyEntry;
                            remapKey.mapKey1 = FindTableByValue(block[offset + 2], false);
                            remapKey.macroType = macroType.singleRemap;
                            remapKey.macroTextValue = remapKey.mapKey1.winKeyName;
                            keys.Add(remapKey);
                        }
                    }
                    else if (block[offset + 1] != 0 || block[offset + 2] != 0 || block[offset + 3] != 0)
                    {
                        bool isChanged = true;
                        // For multi-code keys, a slot holding exactly the key's four default bytes
                        // is unchanged and is skipped.
                        if (keyEntry.multiCode)
                        {
                            if (block[offset] != keyEntry.byte1 || block[offset + 1] != keyEntry.byte2 || block[offset + 2] != keyEntry.byte3 || block[offset + 3] != keyEntry.byte4)
                            {
                                isChanged = true;
                            }
                            else
                            {
                                isChanged = false;
                            }
                        }
                        if (isChanged)
                        {
                            pressKey combineKey = new pressKey();
                            combineKey.RIOKey = keyEntry;
                            combineKey.macroType = macroType.combineRemap;
                            // The combination length comes from which of bytes 1 to 3 are nonzero.
                            // The mapped names are joined with " + ", for example a value of "Ctrl
                            // + C".
                            if (block[offset + 1] != 0 && block[offset + 2] == 0 && block[offset + 3] == 0)
                            {
                                combineKey.mapKey1 = FindTableByValue(block[offset + 1], false);
                                combineKey.macroTextValue = combineKey.mapKey1.winKeyName;
                            }
                            else if (block[offset + 1] != 0 && block[offset + 2] != 0 && block[offset + 3] == 0)
                            {
                                combineKey.mapKey1 = FindTableByValue(block[offset + 1], false);
                                combineKey.macroTextValue = combineKey.mapKey1.winKeyName;
                                combineKey.mapKey2 = FindTableByValue(block[offset + 2], false);
                                combineKey.macroTextValue += " + " + combineKey.mapKey2.winKeyName;
                            }
                            else
                            {
                                combineKey.mapKey1 = FindTableByValue(block[offset + 1], false);
                                combineKey.macroTextValue = combineKey.mapKey1.winKeyName;
                                combineKey.mapKey2 = FindTableByValue(block[offset + 2], false);

                                combineKey.macroTextValue = combineKey.macroTextValue + " + " + combineKey.mapKey2.winKeyName;
                                combineKey.mapKey3 = FindTableByValue(block[offset + 3], false);
                                combineKey.macroTextValue = combineKey.macroTextValue + " + " + combineKey.mapKey3.winKeyName;

                            }
                            keys.Add(combineKey);
                        }
                    }
                }
                offset = offset + 4;
                slot++;
            }
            return keys;
        }

        /// <summary>
        /// Parses the eight shared Blocks in order and joins their keys, so the result is ordered
        /// by block and then by slot.
        /// </summary>
        internal static List<pressKey> GetAllKeys()
        {
            List<pressKey> allKeys = new List<pressKey>();
            for (int blockIndex = 0; blockIndex < 8; blockIndex++)
            {
                List<pressKey> keys = ParseKeyBlock(Blocks[blockIndex], blockIndex);
                if (keys.Count > 0)
                {
                    allKeys.AddRange(keys);
                }
            }
            return allKeys;
        }


        /// <summary>
        /// endIndex is inclusive, so source[startIndex..endIndex] goes to consecutive bytes from
        /// destinationIndex. If endIndex is below startIndex, nothing is copied.
        /// </summary>
        internal static void CopyRange(byte[] source, int startIndex, int endIndex, byte[] destination, int destinationIndex)
        {
            for (int index = startIndex; index <= endIndex; index++)
            {
                destination[destinationIndex] = source[index];
                destinationIndex++;
            }
        }

        /// <summary>
        /// The binary text has no leading zeros, so "0A" gives "1010".
        /// </summary>
        internal static string HexToBinary(string hex)
        {
            return Convert.ToString(Convert.ToInt32(hex, 16), 2);
        }

        /// <summary>
        /// Accepts hex digits only, with no "0x" prefix. Text that is not hex throws a
        /// FormatException.
        /// </summary>
        internal static int HexToInt(string hex)
        {
            return int.Parse(hex, System.Globalization.NumberStyles.HexNumber);
        }

        internal static string IntToHex(int value)
        {
            // Formats with CommonStrings.hex. The macro code parses the result with HexToInt, so
            // the two are used as a matching pair.
            return value.ToString(CommonStrings.hex);
        }

    }
}
