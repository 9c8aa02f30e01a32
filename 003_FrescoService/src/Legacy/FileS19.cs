using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace FrescoService.Legacy
{
    /// <summary>
    /// A Motorola S-record file (.s19/.sre), one S19Line per record. With checkLines, a record
    /// that fails its checks makes the constructor throw InvalidDataException; without, the caller
    /// checks each line itself.
    /// </summary>
    public class FileS19
    {
        public FileS19(string path, bool checkLines)
        {
            FileName = path;
            SRecordLines = File.ReadAllLines(path)
                .Select(l => l.Trim())
                .Where(l => l.Length > 0)
                .Select((l, i) =>
                {
                    var line = new S19Line(l);
                    if (checkLines && line.CheckLineForErrors())
                    {
                        throw new InvalidDataException($"{path}: record {i + 1} is not a valid S-record: {l}");
                    }

                    return line;
                })
                .ToList();
        }

        public string FileName { get; }

        public IList<S19Line> SRecordLines { get; }
    }

    /// <summary>
    /// One record: "S", the type digit, the count byte (address, data and checksum bytes), the
    /// address (2, 3 or 4 bytes by type), the data and the checksum (ones' complement of the low
    /// byte of the sum of count, address and data bytes), all as hex text.
    /// </summary>
    public class S19Line
    {
        public enum S19Instruction
        {
            S0, S1, S2, S3, S4, S5, S6, S7, S8, S9
        }

        private readonly string _line;

        public S19Line(string line)
        {
            if (line == null || line.Length < 4 || char.ToUpperInvariant(line[0]) != 'S' || !char.IsDigit(line[1]))
            {
                throw new FormatException($"Not an S-record: {line}");
            }

            _line = line;
            Instruction = (S19Instruction)(line[1] - '0');
            var addressChars = AddressBytes(Instruction) * 2;
            Size = ParseByte(line, 2) ?? 0;
            Address = Slice(4, addressChars);
            DataAndChecksum = Slice(4 + addressChars, line.Length - 4 - addressChars);
            Data = DataAndChecksum.Length >= 2 ? DataAndChecksum.Substring(0, DataAndChecksum.Length - 2) : string.Empty;
        }

        public S19Instruction Instruction { get; }

        /// <summary>
        /// The count byte: address, data and checksum bytes.
        /// </summary>
        public byte Size { get; }

        public string Address { get; }

        public string Data { get; }

        public string DataAndChecksum { get; }

        /// <summary>
        /// True when the record is bad: not hex, a count that does not match its length, or a
        /// wrong checksum.
        /// </summary>
        public bool CheckLineForErrors()
        {
            var hex = _line.Substring(2);
            if (hex.Length % 2 != 0 || hex.Length / 2 != Size + 1)
            {
                return true;
            }

            var sum = 0;
            for (var i = 0; i < hex.Length - 2; i += 2)
            {
                var b = ParseByte(hex, i);
                if (b == null)
                {
                    return true;
                }

                sum += b.Value;
            }

            return ParseByte(hex, hex.Length - 2) != (byte)~sum;
        }

        private static int AddressBytes(S19Instruction instruction)
        {
            switch (instruction)
            {
                case S19Instruction.S2:
                case S19Instruction.S6:
                case S19Instruction.S8:
                    return 3;
                case S19Instruction.S3:
                case S19Instruction.S7:
                    return 4;
                default:
                    return 2;
            }
        }

        private static byte? ParseByte(string text, int index) =>
            index + 2 <= text.Length && byte.TryParse(text.Substring(index, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var b) ? b : (byte?)null;

        private string Slice(int start, int length) =>
            start >= _line.Length ? string.Empty : _line.Substring(start, Math.Max(0, Math.Min(length, _line.Length - start)));

        public override string ToString() => _line;
    }
}
