/*
 * Contract for local save data: Pack turns the object into a T and Unpack restores it from one.
 */
using UnityEngine;

public interface ILocalSaveData<T>
{
    // パック処理
    T Pack();
    
    // アンパック処理
    void Unpack(T list);
}
