/*
 * Turns raw keyboard scancode bytes into readable key names joined with " + ", and builds such
 * byte sequences from keycodes. ScancodesToText walks the bytes. For each key it asks
 * ReadFirstScancodeBytes how many bytes belong to it, packs them into one number with
 * CompactScancode, and maps that number to a name. KeyCodesToScancodes goes the other way through
 * an external lookup table, so its output can be passed straight to ScancodesToText.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public static class Keyboard {

	/// <summary>
	/// Returns the bytes of the first key at the start of the span. That is one byte normally, two
	/// after an 0xe0 prefix, four for the two listed doubled 0xe0 sequences, and six for the single
	/// accepted 0xe1 sequence. An empty result means nothing readable is left, and callers treat it
	/// as the end of input.
	/// </summary>
	private static ReadOnlySpan<byte> ReadFirstScancodeBytes(ReadOnlySpan<byte> scancodes) {
		if (scancodes.IsEmpty) {
			return ReadOnlySpan<byte>.Empty;
		}
		switch (scancodes[0]) {
			case 0xe0:
				// A lone 0xe0 with no byte after it is incomplete, so nothing is read.
				if (scancodes.Length < 2) {
					return ReadOnlySpan<byte>.Empty;
				}
				if (scancodes.Length >= 4) {
					// Some keys send two extended codes; read them as one four-byte scancode.
					if (scancodes[1] == 0x2a && scancodes[2] == 0xe0 && scancodes[3] == 0x37) {
						return scancodes.Slice(0, 4);
					}
					if (scancodes[1] == 0x46 && scancodes[2] == 0xe0 && scancodes[3] == 0xc6) {
						return scancodes.Slice(0, 4);
					}
				}
				return scancodes.Slice(0, 2);
			case 0xe1:
				// Any 0xe1 prefix other than this exact six-byte run yields empty, which stops
				// ScancodesToText at that point and drops the remaining bytes.
				return (scancodes.Length >= 6 && scancodes[1] == 0x1d && scancodes[2] == 0x45 && scancodes[3] == 0xe1 && scancodes[4] == 0x9d && scancodes[5] == 0xc5)
					? scancodes.Slice(0, 6) : ReadOnlySpan<byte>.Empty;
			default:
				return scancodes.Slice(0, 1);
		}
	}

	/// <summary>
	/// Packs bytes big-endian into one number with the first byte highest; for example, e0 2a e0 37
	/// becomes 0xe02ae037. Only the first eight bytes fit into a ulong.
	/// </summary>
	private static ulong CompactScancode(ReadOnlySpan<byte> scancode) {
		ulong result = 0;
		int length = Math.Min(scancode.Length, 8);
		for (int i = 0; i < length; i++) {
			result = (result << 8) | scancode[i];
		}
		return result;
	}

	/// <summary>
	/// bytesRead tells the caller how far to advance, and zero means stop. Example: e0 48 is read
	/// as two bytes, packs to 0xe048 and returns "Up".
	/// </summary>
	private static string FirstScancodeToString(ReadOnlySpan<byte> scancodes, out int bytesRead) {
		ReadOnlySpan<byte> scancode = ReadFirstScancodeBytes(scancodes);
		bytesRead = scancode.Length;
		if (scancode.IsEmpty) {
			return "";
		}

		// Compact the scancode to a single number.
		// And use as many bits as possible, so up to 8 bytes.
		ulong compactScancode = CompactScancode(scancode);

		switch (compactScancode) {
			case 0x1: return "ESC";
			case 0x2: return "1";
			case 0x3: return "2";
			case 0x4: return "3";
			case 0x5: return "4";
			case 0x6: return "5";
			case 0x7: return "6";
			case 0x8: return "7";
			case 0x9: return "8";
			case 0xa: return "9";
			case 0xb: return "0";
			case 0xc: return "-";
			case 0xd: return "=";
			case 0xe: return "Backspace";
			case 0xf: return "Tab";
			case 0x10: return "Q";
			case 0x11: return "W";
			case 0x12: return "E";
			case 0x13: return "R";
			case 0x14: return "T";
			case 0x15: return "Y";
			case 0x16: return "U";
			case 0x17: return "I";
			case 0x18: return "O";
			case 0x19: return "P";
			case 0x1a: return "[";
			case 0x1b: return "]";
			case 0x1c: return "Enter";
			case 0x1d: return "LeftCtrl";
			case 0x1e: return "A";
			case 0x1f: return "S";
			case 0x20: return "D";
			case 0x21: return "F";
			case 0x22: return "G";
			case 0x23: return "H";
			case 0x24: return "J";
			case 0x25: return "K";
			case 0x26: return "L";
			case 0x27: return ";";
			case 0x28: return "'";
			case 0x29: return "`";
			case 0x2a: return "LeftShift";
			case 0x2b: return "\\";
			case 0x2c: return "Z";
			case 0x2d: return "X";
			case 0x2e: return "C";
			case 0x2f: return "V";
			case 0x30: return "B";
			case 0x31: return "N";
			case 0x32: return "M";
			case 0x33: return ",";
			case 0x34: return ".";
			case 0x35: return "/";
			case 0x36: return "RightShift";
			case 0x37: return "Kp*";
			case 0x38: return "LeftAlt";
			case 0x39: return "Space";
			case 0x3a: return "Caps";
			case 0x3b: return "F1";
			case 0x3c: return "F2";
			case 0x3d: return "F3";
			case 0x3e: return "F4";
			case 0x3f: return "F5";
			case 0x40: return "F6";
			case 0x41: return "F7";
			case 0x42: return "F8";
			case 0x43: return "F9";
			case 0x44: return "F10";
			case 0x45: return "NumLk";
			case 0x46: return "ScrLk";
			case 0x47: return "Kp7";
			case 0x48: return "Kp8";
			case 0x49: return "Kp9";
			case 0x4a: return "Kp-";
			case 0x4b: return "Kp4";
			case 0x4c: return "Kp5";
			case 0x4d: return "Kp6";
			case 0x4e: return "Kp+";
			case 0x4f: return "Kp1";
			case 0x50: return "Kp2";
			case 0x51: return "Kp3";
			case 0x52: return "Kp0";
			case 0x53: return "Kp.";
			case 0x54: return "SysRq";
			case 0x57: return "F11";
			case 0x58: return "F12";
			case 0xe01c: return "KpEnter";
			case 0xe01d: return "RightCtrl";
			case 0xe035: return "Kp/";
			case 0xe037: return "SysRq";
			case 0xe038: return "RightAlt";
			case 0xe047: return "Home";
			case 0xe048: return "Up";
			case 0xe049: return "PgUp";
			case 0xe04b: return "Left";
			case 0xe04d: return "Right";
			case 0xe04f: return "End";
			case 0xe050: return "Down";
			case 0xe051: return "PgDn";
			case 0xe052: return "Ins";
			case 0xe053: return "Del";
			case 0xe05d: return "Compose";
			case 0xe02ae037: return "SysRq";
			case 0xe046e0c6: return "Pause";
			case 0xe11d45e19dc5: return "Pause";
			// Unmapped codes show as lowercase hex, so a single 0x55 byte gives "<0x55>".
			default: return $"<0x{compactScancode:x}>";
		}
	}

	// Converts keycodes to scancodes, skipping keycodes without a known scancode.
	public static ReadOnlySpan<byte> KeyCodesToScancodes(ReadOnlySpan<int> keycodes) {
		// The bytes of each found keycode are appended in input order, so a modifier keycode
		// listed first ends up before the key it modifies.
		var scancodes = new List<byte>();
		var lookupTable = KernelKeycode.GetScancodeLookup();

		foreach (var keycode in keycodes) {
			if (!lookupTable.TryGetValue(keycode, out var keyScancodes)) {
				continue;
			}
			scancodes.AddRange(keyScancodes);
		}

		return scancodes.ToArray();
	}

	public static string ScancodesToText(ReadOnlySpan<byte> scancodes) {
		var result = "";
		var offset = 0;
		while (true) {
			// Once offset reaches the end this slice is empty, which also ends the loop through
			// read == 0.
			var scancodePortion = scancodes.Slice(offset, scancodes.Length - offset);
			var scancode = FirstScancodeToString(scancodePortion, out var read);
			if (read == 0) {
				break;
			}
			// The separator goes before every key except the first, so bytes 1d 2e give "LeftCtrl
			// + C".
			result += (offset > 0 ? " + " : "") + scancode;
			offset += read;
		}
		return result;
	}
}
