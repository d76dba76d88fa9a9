using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Gets a list of all structs being serialized and outputs their layout, along with seeing the padding
/// essentially lets us muck around directly with settings of the project to see what to do to reduce unused space
/// </summary>
public static class InspectPaddingMain {
    public static void inspectPaddingMain(string[] args) {
        // most serialized game data
        var types = new[] { typeof(Prop), typeof(PlatformExtraData), typeof(Node), typeof(ConnectionPoint) };
        var sb = new StringBuilder();
        foreach (var type in types) {
            // this struct's size as a whole
            sb.AppendLine("struct " + type.Name + " // " + InspectPaddingMain.sizeOf(type));
            sb.AppendLine("{");

            // all instance fields, public and non-public
            var fieldInfos = type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            
            // get padding before
            var lines = new List<Line>();
            for (int i = 0; i < fieldInfos.Length; i++) {
                var fieldInfo = fieldInfos[i];
                var ss = "  " + fieldInfo.FieldType.Name + " " + fieldInfo.Name + ";";
                var line = new Line { text = ss, field = fieldInfo };
                if (i != 0) {
                    // field - (field before + size of field before) = padding before field
                    var offset = (int)Marshal.OffsetOf(type, fieldInfos[i].Name);
                    var before = (int)Marshal.OffsetOf(type, fieldInfos[i - 1].Name) +
                                 sizeOf(fieldInfos[i - 1].FieldType);
                    lines[i - 1].padding = offset - before;
                    // A negative gap would mean overlapping or out-of-order fields.
                    SUtil.ReleaseAssert(lines[i - 1].padding >= 0);
                }

                lines.Add(line);
            }
            
            // pad all strings to align middle column
            int maxLength = lines.Max(l => l.text.Length);
            for (int i = 0; i < fieldInfos.Length; i++) {
                // Pads every field text to the longest length plus one space.
                lines[i].text = lines[i].text + new string(' ', maxLength + 1 - lines[i].text.Length); 
            }

            // write in middle column offset, size, and offset + size (packed byte position)
            for (int i = 0; i < lines.Count; i++) {
                var offset = (int)Marshal.OffsetOf(type, lines[i].field.Name);
                var size = sizeOf(lines[i].field.FieldType);
                var end = offset + size;
                // E.g. "//   8 +   8 =  16".
                sb.AppendLine(lines[i].text + $"// {offset,3} + {size,3} = {end,3}"); 
                if (lines[i].padding > 0) {
                    sb.AppendLine("  byte pad[" + lines[i].padding + "];");
                }
            }

            // get padding after last field.
            var lastOffset = (int)Marshal.OffsetOf(type, fieldInfos[fieldInfos.Length-1].Name);
            var lastSize = sizeOf(fieldInfos[fieldInfos.Length-1].FieldType);
            // Trailing padding; e.g. total size 24 with the last field ending at 20 gives pad[4].
            var sizePadding = sizeOf(type) - (lastOffset + lastSize);
            if (sizePadding > 0 ) {
                sb.AppendLine("  byte pad[" + sizePadding + "];");
            }
            sb.AppendLine("}\n\n");
        }
        Debug.Log(sb.ToString());
    }
    
    // Marshal.SizeOf(type) doesn't support enums :(
    private static int sizeOf(Type type) {
        if (type.IsEnum) {
            Type underlyingType = Enum.GetUnderlyingType(type);
            return sizeOf(underlyingType);
        }
        else {
            return Marshal.SizeOf(type);
        }
    }

    /// <summary>
    /// One output row; padding is the gap after this field, before the next.
    /// </summary>
    private class Line {
        public string text;
        public FieldInfo field;
        public int padding;
    }

}
