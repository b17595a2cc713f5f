using System.Collections.Generic;

namespace Nordeza.Shared
{
    public enum keyType { NormalKey }

    public enum macroType { basic, macro, singleRemap, combineRemap, advancedSound, advancedProgram, advancedFile, advancedfolder }

    public enum TransferTypes { Control, Interrupt }

    public enum SendOrGet { Send, Get }

    public enum ReportTypes { Input, Output, Feature }

    public enum ReportReadOrWritten { Read, Written }

    public static class key
    {
        public const byte F13 = 104;
    }

    public class keyCodeTable
    {
        public string RIOName;
        public keyType keyType;
        public string text;
        public byte keyCode;
        public byte byte1;
        public byte byte2;
        public byte byte3;
        public byte byte4;
        public int keyBlock;
        public int keyBlockPos;
        public int nameDec;
        public string winKeyName;
        public bool multiCode;

        public keyCodeTable(string name, keyType keyType, string text, int keyCode, byte byte1, byte byte2, byte byte3, byte byte4, int keyBlock, int keyBlockPos, int nameDec, string winKeyName, bool multiCode)
        {
            this.RIOName = name;
            this.keyType = keyType;
            this.text = text;
            this.keyCode = (byte)keyCode;
            this.byte1 = byte1;
            this.byte2 = byte2;
            this.byte3 = byte3;
            this.byte4 = byte4;
            this.keyBlock = keyBlock;
            this.keyBlockPos = keyBlockPos;
            this.nameDec = nameDec;
            this.winKeyName = winKeyName;
            this.multiCode = multiCode;
        }
    }

    public class macroEffect
    {
        public bool visible;
        public string name;
        public byte byte0;
        public byte byte1;
        public byte byte2;
        public byte byte3;
        public bool trigger;

        public macroEffect(bool visible, string name, byte byte0, byte byte1, byte byte2, byte byte3, bool trigger)
        {
            this.visible = visible;
            this.name = name;
            this.byte0 = byte0;
            this.byte1 = byte1;
            this.byte2 = byte2;
            this.byte3 = byte3;
            this.trigger = trigger;
        }
    }

    public class macroAdvanced
    {
        public int profileID;
        public macroType macroType;
        public string keyEvent;
        public bool selected;
        public string exeFileName;
        public string soundFileName;
        public string fileFileName;
        public string folderPath;
        public int currentIndex;
        public byte key;
    }

    public class pressKey
    {
        public keyCodeTable RIOKey;
        public macroType macroType;
        public macroEffect macroAction;
        public macroAdvanced advancedMacro;
        public int macroIndex = -1;
        public keyCodeTable mapKey1;
        public keyCodeTable mapKey2;
        public keyCodeTable mapKey3;
        public string macroTextValue;
        public int Red;
        public int Green;
        public int Blue;
        public bool saved;
        public int currentIndex;
    }

    public class pressMacroKey
    {
        public int index;
        public int loop;
        public int ellapsedDelay;
        public string keyString;
        public string direction;
        public int key;
    }

    public class rioMacroList
    {
        public bool isNew;
        public string name;
        public int profileID;
        public int macroIndex;
        public int serial;
        public List<byte[]> macroData;
        public List<pressMacroKey> macroList = new List<pressMacroKey>();

        public override string ToString()
        {
            return name;
        }
    }

    public class profile
    {
        public bool isNew = true;
        public string status;
        public int serial;
        public string name;
        public string description = "";
        public int isLinked;
        public string linkedProgram = "";
        public int gameModeEnabled;
        public int startMenuEnabled;

        public override string ToString()
        {
            return name;
        }
    }

    public class keyboardColor
    {
        public int index;
        public int red;
        public int green;
        public int blue;
    }

    public class winkeyMap
    {
        public string name;
        public string keyName;
        public bool enabled;

        public winkeyMap(string name, string keyName, bool enabled)
        {
            this.name = name;
            this.keyName = keyName;
            this.enabled = enabled;
        }
    }
}
