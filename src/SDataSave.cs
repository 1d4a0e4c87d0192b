/*
 * Writes the game state to a compressed save file in the persistent data path and reads it back in
 * the same order. Save writes grid cells column by column, then units, items and every public
 * GVars field, with a marker string after each section. It compresses that block with CLZF2 and
 * prefixes a header. LoadData replays the same order as a coroutine, checking each marker, and on
 * failure stops and leaves the reason in LoadingError. OnInit snapshots GVars defaults for Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

public class SDataSave : SSingleton<SDataSave>
{
	/// <summary>
	/// Maps each public GVars field name to the value it held when OnInit ran; m_difficulty is left
	/// out so Clear keeps it.
	/// </summary>
	Dictionary<string, object> dicoVarsDefaultValues = new Dictionary<string, object>();

	/// <summary>
	/// LoadData resets it to null and sets it on the first failed step, so null after the coroutine
	/// ends means the load got through.
	/// </summary>
	internal string LoadingError { get; private set; }

	/// <summary>
	/// Restores GVars fields to the defaults OnInit recorded, all but the chosen m_difficulty.
	/// </summary>
	internal void Clear()
	{
		foreach(KeyValuePair<string, object> o in dicoVarsDefaultValues)
		{
			FieldInfo f = typeof(GVars).GetField(o.Key);
			f.SetValue(null, o.Value);
		}
	}


	/// <summary>
	/// Sorts ascending by last write time, so index 0 is the oldest file and the last index the
	/// newest.
	/// </summary>
	Comparison<FileInfo> fileComparer = delegate(FileInfo x, FileInfo y) { return DateTime.Compare(x.LastWriteTime, y.LastWriteTime); };

	internal FileInfo[] GetFilesByDate(string filter = "*.save")
	{
		DirectoryInfo dir = new DirectoryInfo(Application.persistentDataPath);
		FileInfo[] files = dir.GetFiles(filter);
		Array.Sort(files, fileComparer);
		return files;
	}

	internal void DeleteSave(FileInfo file)
	{
		file.Delete();
	}

	internal string Save(string name)
	{
		GVars.m_lastSaveDate = DateTime.Now.ToString();
		float tStart = Time.realtimeSinceStartup;

		// find save slot
		if (name == null)
		{
			// The first free name of QuickSaveA/B/C is taken; the '?' wildcard matches exactly one
			// character, so only QuickSaveA/B/C-style names are reused after that.
			FileInfo[] quickSaveFiles = GetFilesByDate("QuickSave?.save");
			if(!Array.Exists(quickSaveFiles, f => f.Name == "QuickSaveA.save"))
			{
				name = "QuickSaveA";
			}
			else if(!Array.Exists(quickSaveFiles, f => f.Name == "QuickSaveB.save"))
			{
				name = "QuickSaveB";
			}
			else if (!Array.Exists(quickSaveFiles, f => f.Name == "QuickSaveC.save"))
			{
				name = "QuickSaveC";
			}
			else
			{
				// All three slots exist, so the oldest is overwritten: if QuickSaveB was written
				// before A and C, it comes first after the ascending sort and is reused.
				name = Path.GetFileNameWithoutExtension(quickSaveFiles[0].Name);
			}
		}

		MemoryStream memStream = new MemoryStream();
		BinaryWriter memWriter = new BinaryWriter(memStream);

		// save world
		memWriter.Write("Compressed Data Start");
		// Columns are outer and rows inner; LoadData walks the grid in the same order, so both
		// must use the same G.m_gs.
		for (int i = 0; i < G.m_gs.x; i++)
		{
			for (int j = 0; j < G.m_gs.y; j++)
			{
				SWorld.Grid[i, j].Save(memWriter);
			}
		}

		memWriter.Write("World Data");

		// save units
		SSingleton<SUnits>.Inst.Save(memWriter);

		memWriter.Write("Units Data");

		// save items
		SSingleton<SItems>.Inst.Save(memWriter);

		memWriter.Write("Items Data");

		// save vars
		FieldInfo[] vars = typeof(GVars).GetFields();
		BinaryFormatter binaryFormatter = new BinaryFormatter();
		// Each record is the field name, its type name, then the BinaryFormatter payload written
		// straight into memStream between the BinaryWriter strings.
		memWriter.Write(vars.Length);
		for (int i = 0; i < vars.Length; i++)
		{
			memWriter.Write(vars[i].Name.ToString());
			memWriter.Write(vars[i].FieldType.Name);
			binaryFormatter.Serialize(memStream, vars[i].GetValue(SSingleton<GVars>.Inst));
		}

		memWriter.Write("Vars Data");

		memStream.Flush();
		memStream.Close();

		byte[] compressedData = CLZF2.Compress(memStream.ToArray());
		memStream.Close();

		// final save
		string filename = Application.persistentDataPath + "/" + name + ".save";
		// The file holds the eight characters VERSION=, G.m_version, the compressed length, the
		// string Uncompressed Data, then the compressed bytes. FileMode.Create replaces a save of
		// the same name.
		FileStream fileStream = new FileStream(filename, FileMode.Create);

		BinaryWriter fileWriter = new BinaryWriter(fileStream);
		fileWriter.Write("VERSION=".ToCharArray());
		fileWriter.Write(G.m_version);
		fileWriter.Write(compressedData.Length);
		fileWriter.Write("Uncompressed Data");
		fileWriter.Write(compressedData);

		fileWriter.Flush();
		fileWriter.Close();

		Debug.Log("- Game saved to " + filename + " in " + (Time.realtimeSinceStartup - tStart) + "s. *\n");

		return name;
	}

	internal IEnumerator LoadData(string name)
	{
		LoadingError = null;
		string fileName = Application.persistentDataPath + "/" + name + ".save";
		using FileStream fileStream = new FileStream(fileName, FileMode.Open);
		// Steps are separated by yield return null so the loading screen can draw its percentages
		// between them.
		BinaryReader reader = new BinaryReader(fileStream);

		// first step: read uncompressed data

		// init temp loading screen
		SSingletonScreen<SScreenLoading>.Inst.Refresh(15);
		yield return null;

		// check header
		char[] strCheck = reader.ReadChars(8);
		if (!Check(new string(strCheck).Equals("VERSION="), "LOADING_ERROR_V0.0x"))
		{
			reader.Close();
			yield break;
		}

		// check version
		float version = reader.ReadSingle();
		// The version is read as a float. Saves below 0.2 are rejected, and the value is later
		// passed to SItems.Load.
		if (!Check(version >= 0.2f, "LOADING_ERROR_V0.1x"))
		{
			reader.Close();
			yield break;
		}

		// read compressed data
		reader.ReadInt32();
		// The stored compressed length is read and ignored; everything after this marker to the
		// end of the file is taken as the compressed data.
		if (!Check(reader, "Uncompressed Data"))
		{
			reader.Close();
			yield break;
		}

		byte[] compressedData = reader.ReadBytes((int)(fileStream.Length - fileStream.Position));
		reader.Close();
		fileStream.Close();

		// decompress
		byte[] rawData = CLZF2.Decompress(compressedData);
		if (rawData == null)
		{
			LoadingError = "Corrupted compressed data";
			yield break;
		}
		MemoryStream memoryStream = new MemoryStream(rawData);
		reader = new BinaryReader(memoryStream);

		if (!Check(reader, "Compressed Data Start"))
			yield break;

		// second step: load world

		SSingletonScreen<SScreenLoading>.Inst.Refresh(20);
		yield return null;
		for (int i = 0; i < G.m_gs.x; i++)
		{
			for (int j = 0; j < G.m_gs.y; j++)
			{
				SWorld.Grid[i, j].Load(reader);
			}

			if (i % 100 == 0)
			{
				SSingletonScreen<SScreenLoading>.Inst.Refresh(20 + 50 * i / G.m_gs.x);
				yield return null;
			}
		}

		if (!Check(reader, "World Data"))
			yield break;


		// third step: load units

		SSingletonScreen<SScreenLoading>.Inst.Refresh(70);
		yield return null;
		SSingleton<SUnits>.Inst.Load(reader);

		if (!Check(reader, "Units Data"))
			yield break;


		// fourth step: load items

		SSingleton<SItems>.Inst.Load(reader, version);

		if (!Check(reader, "Items Data"))
			yield break;


		// last step: load vars

		int nbVars = reader.ReadInt32();
		BinaryFormatter formatter = new BinaryFormatter();
		formatter.Binder = new VarsBinder();
		for (int i = 0; i < nbVars; i++)
		{
			// read var
			string varName = reader.ReadString();
			string varType = reader.ReadString();
			// The value is deserialized straight from memoryStream between the reader's string
			// reads, mirroring how Save wrote it.
			object varValue = formatter.Deserialize(memoryStream);
			FieldInfo field = typeof(GVars).GetField(varName);
			// A failing record stops the loop, but fields assigned by earlier records keep their
			// loaded values.
			if (!Check(field != null, "Variable not found (" + varName + ")"))
				yield break;
			if (!Check(varType == field.FieldType.Name, "Variables corrupted"))
				yield break;
			field.SetValue(null, varValue);
		}

		if (!Check(reader, "Vars Data"))
			yield break;

		SSingletonScreen<SScreenLoading>.Inst.Refresh(80);
		yield return null;
	}

	protected override void OnInit()
	{
		foreach(FieldInfo f in typeof(GVars).GetFields())
		{
			if (f.Name != "m_difficulty")
				dicoVarsDefaultValues[f.Name] = f.GetValue(null);
		}
	}

	/// <summary>
	/// Resolves each type named in the serialized GVars data and throws SerializationException for
	/// types it cannot resolve or does not allow; LoadData does not catch it.
	/// </summary>
	private sealed class VarsBinder : SerializationBinder
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			Type type = Type.GetType(typeName + ", " + assemblyName);
			if (type == null || !IsAllowed(type))
				throw new SerializationException("Unexpected type in save data: " + typeName);
			return type;
		}

		/// <summary>
		/// Arrays and System.Collections.Generic types pass when their element and type arguments
		/// do. Otherwise only primitives, enums, string, decimal, DateTime and types from the
		/// assembly defining GVars pass.
		/// </summary>
		private static bool IsAllowed(Type type)
		{
			if (type.IsArray)
				return IsAllowed(type.GetElementType());
			if (type.IsGenericType)
			{
				if (type.Namespace != "System.Collections.Generic")
					return false;
				foreach (Type arg in type.GetGenericArguments())
				{
					if (!IsAllowed(arg))
						return false;
				}
				return true;
			}
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
				|| type == typeof(DateTime) || type.Assembly == typeof(GVars).Assembly;
		}
	}

	private bool Check(BinaryReader r, string checkStr)
	{
		if (r.ReadString() != checkStr)
		{
			LoadingError = checkStr;
			return false;
		}
		return true;
	}

	private bool Check(bool condition, string checkStr)
	{
		if (!condition)
		{
			LoadingError = checkStr;
			return false;
		}
		return true;
	}
}
