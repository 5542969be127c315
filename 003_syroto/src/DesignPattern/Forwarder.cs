/*
 * Pushes one value to many object members. Receivers are registered as object and member pairs,
 * and each Set that brings a new value writes it into all of them through Tools.SetMemberValue.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using syroto.Utils;

namespace syroto.DesignPattern
{
    public class Forwarder
    {

        class InstanceMemberInfo
        {
            public object Object;
            public MemberInfo MemberInfo;

            public InstanceMemberInfo(object obj, MemberInfo memberInfo)
            {
                Object = obj;
                MemberInfo = memberInfo;
            }
        }

        private List<InstanceMemberInfo> receivers = new List<InstanceMemberInfo>();
        private object value;

        public Forwarder()
        {
        }

        public Forwarder(object obj, MemberInfo memberInfo)
        {
            AddReceiver(obj, memberInfo);
        }

        public Forwarder(object obj, string memberName)
        {
            AddReceiver(obj, memberName);
        }

        public void Set(object value)
        {
            // == on object compares references, so the same object set twice is forwarded only
            // once. The stored value starts null, so Set(null) before any other value reaches no
            // receiver, and a receiver added later only gets a value on the next changing Set.
            if (this.value == value) return;

            this.value = value;
            foreach (InstanceMemberInfo imi in receivers)
            {
                Tools.SetMemberValue(imi.Object, imi.MemberInfo, value);
            }
        }

        public void AddReceiver(object obj, MemberInfo memberInfo)
        {
            receivers.Add(new InstanceMemberInfo(obj, memberInfo));
        }

        public void AddReceiver(object obj, string memberName) {
            // The member is resolved by name once, at registration, through Tools.GetMemberInfo.
            receivers.Add(new InstanceMemberInfo(obj, Tools.GetMemberInfo(obj, memberName)));
        }
    }
}
