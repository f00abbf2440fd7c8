/*
 * Defines the kinds a Parameter can have and the contract a calculator function exposes: identity,
 * category, inputs and lifecycle calls.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace MelviRix.Math
{
    public enum ParamTypes
    {
        None, Value, String, TagIndex
    }
    public interface IFunction
    {
        int OrderNo { get; set; }
        MathContext Context { get; set; }
        string Name { get; set; }
        string InterfaceDesc { get; set; }
        string Description { get; set; }
        string Category { get; set; }
        /// <summary>
        /// Holds the function's inputs, each one a Parameter.
        /// </summary>
        ObservableCollection<Parameter> Variables { get; set; }
        void Initialize();
        void RegisteFunction();
        void Reset();
        string CompositeFunction();
    }
}
