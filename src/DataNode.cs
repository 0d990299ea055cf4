/*
 * PropertyInfo SetValue시에 필드명과 property내의 값이 일치해야만
 * 값을 올바르게 가져올 수 있다는 한계가 존재함에 따라
 * 순환참조 기능은 일단 사용하지 않는것으로 함
 * 대신 각 데이터 관리하는 클래스에서(DataLocal, DataBase) 등에서 직접 각각의 필드에
 * 해당하는 class를 초기화 시켜주는 함수(InputInitial)들을 재정의하여 진행(서툴러서 좀 지저분함)
 */

using System;
using System.Reflection;
using System.Collections.Generic;
using UnityEngine;

// propertyinfo 보강하려고 한건데
// 모르겠고 귀찮고 지저분한거 눈가리고 아웅식
public class DataNode : Attribute{

    //리플렉션으로 초기화하는 과정인데, 강제성이 은근히 강함. 사용하기전에 인스턴스 생성할때 초기화까지 해줘야함;
    public static void Init(object target){
        // Only public properties are scanned; fields carrying DataNode are not initialised.
        PropertyInfo[] p = target.GetType().GetProperties();

        List<PropertyInfo> temp = new List<PropertyInfo>();
        for(int i = 0; i < p.Length; ++i){
            if(p[i].GetCustomAttributes(typeof(DataNode), true).Length > 0){
                temp.Add(p[i]);
            }
        }

        for(int i = 0; i < temp.Count;++i){
            // Each marked property's type needs a public parameterless constructor, and its own
            // marked properties are filled recursively.
            object obj = Activator.CreateInstance(temp[i].PropertyType);
            Init(obj);

            // A self-referencing marked type would recurse without end, which is why cyclic
            // references are not used.
            temp[i].SetValue(target, obj, null);
        }
    }

    static private object GetValueSafe(PropertyInfo self, object obj, object[] index)
    {
        return self.GetValue (obj, index);
    }
}
