/*
 * Reads and writes a fixed record of integer counters plus a trailing string with BinaryFormatter,
 * one Deserialize or Serialize call per field. Init creates the shared formatter and an empty
 * CNode. SerializeA1 writes a node's fields to the static stream. Load opens the file itself,
 * reads a leading string and then the fields in the same order, and returns a new NNode. Because
 * the stream carries no field names, the write order in SerializeA1 and the read order in Load
 * must match field for field. Load also installs a binder that rejects any type other than int and
 * string.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Runtime.Serialization;
using System.ComponentModel.Design;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Serialization.Formatters.Binary;

namespace n_NL {
	public static class NL{

		private const String Version = "A1";
		/// <summary>
		/// Created empty by Init; Load returns a separate node and does not assign this one.
		/// </summary>
		public static NNode CNode;
		//
		//二进制读写
		//
		private static Stream stream;
		/// <summary>
		/// The stream and formatter are shared by every method: SerializeA1 writes to whatever
		/// stream holds, and only Load assigns it.
		/// </summary>
		private static BinaryFormatter bin;

        /// <summary>
        /// Must run before SerializeA1, because that method uses bin and the formatter is created
        /// here.
        /// </summary>
        public static void Init()
        {
            CNode = new NNode();
			bin = new BinaryFormatter();
        }
        public static void Close()
        {
        }
        /// <summary>
        /// Writes 49 integer counters followed by eVENT_list as separate objects; adding, removing
        /// or reordering a field here needs the same change in Load.
        /// </summary>
        private static void SerializeA1(NNode c){
			bin.Serialize(stream,c.oPER_set);
			bin.Serialize(stream,c.oPER_neg);
			bin.Serialize(stream,c.oPER_abs);
			bin.Serialize(stream,c.oPER_plus);
			bin.Serialize(stream,c.oPER_minute);
			bin.Serialize(stream,c.oPER_mul);
			bin.Serialize(stream,c.oPER_div);
			bin.Serialize(stream,c.oPER_mode);
			bin.Serialize(stream,c.oPER_e_plus);
			bin.Serialize(stream,c.oPER_e_minute);
			bin.Serialize(stream,c.oPER_e_mul);
			bin.Serialize(stream,c.oPER_e_div);
			bin.Serialize(stream,c.oPER_e_mode);
			bin.Serialize(stream,c.bOOL_l);
			bin.Serialize(stream,c.bOOL_le);
			bin.Serialize(stream,c.bOOL_s);
			bin.Serialize(stream,c.bOOL_se);
			bin.Serialize(stream,c.bOOL_e);
			bin.Serialize(stream,c.bOOL_ne);
			bin.Serialize(stream,c.lOGIC_and);
			bin.Serialize(stream,c.lOGIC_or);
			bin.Serialize(stream,c.lOGIC_not);
			bin.Serialize(stream,c.vALUE_int);
			bin.Serialize(stream,c.vALUE_bool);
			bin.Serialize(stream,c.vALUE_fix);
			bin.Serialize(stream,c.vALUE_music);
			bin.Serialize(stream,c.vALUE_img);
			bin.Serialize(stream,c.vALUE_font);
			bin.Serialize(stream,c.fUNC_v_void);
			bin.Serialize(stream,c.fUNC_v_int);
			bin.Serialize(stream,c.fUNC_v_bool);
			bin.Serialize(stream,c.fUNC_v_string);
			bin.Serialize(stream,c.fUNC_r_void);
			bin.Serialize(stream,c.fUNC_r_int);
			bin.Serialize(stream,c.fUNC_r_bool);
			bin.Serialize(stream,c.fUNC_r_string);
			bin.Serialize(stream,c.fLOW_forever);
			bin.Serialize(stream,c.fLOW_loop);
			bin.Serialize(stream,c.fLOW_while);
			bin.Serialize(stream,c.fLOW_if);
			bin.Serialize(stream,c.fLOW_wait);
			bin.Serialize(stream,c.fLOW_break);
			bin.Serialize(stream,c.fLOW_continue);
			bin.Serialize(stream,c.fLOW_return_int);
			bin.Serialize(stream,c.fLOW_return_fix);
			bin.Serialize(stream,c.fLOW_return_bool);
			bin.Serialize(stream,c.fLOW_return_void);
			bin.Serialize(stream,c.fLOW_return_string);
			bin.Serialize(stream,c.o_note);
			bin.Serialize(stream,c.eVENT_list);
		}

		public static NNode Load(String filename){
			NNode seemless = new NNode();
			String currVersion;
			// FileMode.Open requires the file to exist; a missing file throws before anything is
			// read.
			stream = File.Open(filename, FileMode.Open);
			bin = new BinaryFormatter();
			// Load replaces the shared formatter, so later SerializeA1 calls also use this
			// instance; the binder only affects reading.
			bin.Binder = new PrimitiveBinder();
			// The file starts with a string that precedes the counters, so it must be consumed
			// first to align the reads that follow.
			currVersion = (String)bin.Deserialize(stream);
			// Each call takes the next serialized object, and the (int) unbox throws
			// InvalidCastException if that object is not an Int32, so any shift in order fails
			// loudly.
			seemless.oPER_set = (int)bin.Deserialize(stream);
			seemless.oPER_neg = (int)bin.Deserialize(stream);
			seemless.oPER_abs = (int)bin.Deserialize(stream);
			seemless.oPER_plus = (int)bin.Deserialize(stream);
			seemless.oPER_minute = (int)bin.Deserialize(stream);
			seemless.oPER_mul = (int)bin.Deserialize(stream);
			seemless.oPER_div = (int)bin.Deserialize(stream);
			seemless.oPER_mode = (int)bin.Deserialize(stream);
			seemless.oPER_e_plus = (int)bin.Deserialize(stream);
			seemless.oPER_e_minute = (int)bin.Deserialize(stream);
			seemless.oPER_e_mul = (int)bin.Deserialize(stream);
			seemless.oPER_e_div = (int)bin.Deserialize(stream);
			seemless.oPER_e_mode = (int)bin.Deserialize(stream);
			seemless.bOOL_l = (int)bin.Deserialize(stream);
			seemless.bOOL_le = (int)bin.Deserialize(stream);
			seemless.bOOL_s = (int)bin.Deserialize(stream);
			seemless.bOOL_se = (int)bin.Deserialize(stream);
			seemless.bOOL_e = (int)bin.Deserialize(stream);
			seemless.bOOL_ne = (int)bin.Deserialize(stream);
			seemless.lOGIC_and = (int)bin.Deserialize(stream);
			seemless.lOGIC_or = (int)bin.Deserialize(stream);
			seemless.lOGIC_not = (int)bin.Deserialize(stream);
			seemless.vALUE_int = (int)bin.Deserialize(stream);
			seemless.vALUE_bool = (int)bin.Deserialize(stream);
			seemless.vALUE_fix = (int)bin.Deserialize(stream);
			seemless.vALUE_music = (int)bin.Deserialize(stream);
			seemless.vALUE_img = (int)bin.Deserialize(stream);
			seemless.vALUE_font = (int)bin.Deserialize(stream);
			seemless.fUNC_v_void = (int)bin.Deserialize(stream);
			seemless.fUNC_v_int = (int)bin.Deserialize(stream);
			seemless.fUNC_v_bool = (int)bin.Deserialize(stream);
			seemless.fUNC_v_string = (int)bin.Deserialize(stream);
			seemless.fUNC_r_void = (int)bin.Deserialize(stream);
			seemless.fUNC_r_int = (int)bin.Deserialize(stream);
			seemless.fUNC_r_bool = (int)bin.Deserialize(stream);
			seemless.fUNC_r_string = (int)bin.Deserialize(stream);
			seemless.fLOW_forever = (int)bin.Deserialize(stream);
			seemless.fLOW_loop = (int)bin.Deserialize(stream);
			seemless.fLOW_while = (int)bin.Deserialize(stream);
			seemless.fLOW_if = (int)bin.Deserialize(stream);
			seemless.fLOW_wait = (int)bin.Deserialize(stream);
			seemless.fLOW_break = (int)bin.Deserialize(stream);
			seemless.fLOW_continue = (int)bin.Deserialize(stream);
			seemless.fLOW_return_int = (int)bin.Deserialize(stream);
			seemless.fLOW_return_fix = (int)bin.Deserialize(stream);
			seemless.fLOW_return_bool = (int)bin.Deserialize(stream);
			seemless.fLOW_return_void = (int)bin.Deserialize(stream);
			seemless.fLOW_return_string = (int)bin.Deserialize(stream);
			seemless.o_note = (int)bin.Deserialize(stream);
			// The trailing field is the only string after the version; it is read last, matching
			// its position in SerializeA1.
			seemless.eVENT_list = (string)bin.Deserialize(stream);
			stream.Close();
			return seemless;
		}

		//
		//只允许读取整数和字符串
		//
		private sealed class PrimitiveBinder : SerializationBinder {
			public override Type BindToType(string assemblyName, string typeName){
				// Only full names such as System.Int32 and System.String are compared; the
				// assembly name is ignored, and Type.GetType resolves both from the core library.
				if (typeName == typeof(int).FullName || typeName == typeof(string).FullName) {
					return Type.GetType(typeName);
				}
				// The exception aborts the current Deserialize call and so the whole Load.
				throw new SerializationException("不允许的类型: " + typeName);
			}
		}
	}
}
