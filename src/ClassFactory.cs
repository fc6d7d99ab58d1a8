using System;

// Creates an object from a class name, either directly or through the encoded name table
public abstract class ClassFactory
{
	protected abstract object[] getTable();

	protected ClassFactory()
	{
	}

	public object CreateByName(string _className)
	{
		// A name that resolves as a type directly bypasses the table.
		Type type = Type.GetType(_className);
		if (type != null)
		{
			return Activator.CreateInstance(type);
		}
		object[] table = this.getTable();
		// This is a linear search, so the first matching name wins if two entries decode alike.
		for (int i = 0; i < table.Length / 2; i++)
		{
			if (_className.Equals(MathUtils.md0049((char[])table[i * 2 + 1])))
			{
				try
				{
					return Activator.CreateInstance((Type)table[i * 2]);
				}
				catch (Exception ex)
				{
					throw new Exception("Class '" + MathUtils.md0049((char[])table[i * 2 + 1]) + "' not found! Msg: " + ex.Message);
				}
			}
		}
		// An unknown name yields null rather than an exception.
		return null;
	}
}
