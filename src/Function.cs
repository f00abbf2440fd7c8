/*
 * Base class for calculator functions. It carries the serializable metadata shown to users and the
 * parameter list, and defines the hooks that each function overrides. A function is given a
 * MathContext; Initialize runs before calculation starts, RegisteFunction adds the function's
 * delegate to the context's calculator, and Reset returns internal state to its start.
 * CompositeFunction turns the current parameter values into the expression text that the
 * calculator evaluates.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace MelviRix.Math
{
    [DataContract]
    public class Function : IFunction, INotifyPropertyChanged
    {
        [DataMember]
        public int OrderNo { get; set; }
        /// <summary>
        /// Not a DataMember, so the context is left out of serialization.
        /// </summary>
        public MathContext Context { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string InterfaceDesc { get; set; }
        [DataMember]
        public string Description { get; set; }
        [DataMember]
        public string Category { get; set; }
        [DataMember]
        public ObservableCollection<Parameter> Variables { get; set; }

        public Function()
        {
            OrderNo = 0;
            Name = "";
            InterfaceDesc = "";
            Description = "";
            Category = "";
            Variables = new ObservableCollection<Parameter>();
        }

        /// <summary>
        /// 初始化，进行起始计算前调用
        /// </summary>
        public virtual void Initialize()
        {
        }

        /// <summary>
        /// 将函数注册到计算器上，计算器可以使用此函数
        /// </summary>
        public virtual void RegisteFunction()
        {
        }

        /// <summary>
        /// 将内部资源复位到初始状态
        /// </summary>
        public virtual void Reset()
        {
        }

        /// <summary>
        /// 生成函数表达式，替换用户设置的可变参数
        /// </summary>
        /// <returns>计算器可使用的函数表达式</returns>
        public virtual string CompositeFunction()
        {
            // Joins the parameter values in order. For example, BUTTER with values 0, 0, 50 and
            // 200 yields BUTTER(0,0,50,200).
            string express = Name + "(";
            for (int index = 0; index < Variables.Count; index++)
            {
                if (index == Variables.Count - 1)
                    express = express + Variables[index].Value + ")";
                else
                    express = express + Variables[index].Value + ",";
            }
            return express;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged only when a handler is attached.
        /// </summary>
        public void Changed(string PropertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
        }
    }
}
