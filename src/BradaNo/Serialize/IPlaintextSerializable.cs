using UnityEngine;

/// <summary>
/// A save object that SavedDataManager writes as plain text; it prepares itself before it is
/// written and after it is read.
/// </summary>
public interface IPlaintextSerializable : ISerializationCallbackReceiver
{
}

/// <summary>
/// A save object that SavedDataManager writes in binary; it prepares itself before it is written
/// and after it is read.
/// </summary>
public interface IBinarySerializable : ISerializationCallbackReceiver
{
}

namespace BradaNo.Serialize
{
}
