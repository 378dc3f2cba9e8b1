/*
 * Generic set of hooks matching the operations of DynamicObject in System.Dynamic, each taking the
 * target instance as an extra first argument. Every default declines: each Try method returns
 * false, with a null result where it has one, and GetDynamicMemberNames yields ListHelper's empty
 * array. A subclass therefore overrides only the operations it supports and inherits a refusal for
 * the rest.
 */
using System.Collections.Generic;
using System.Dynamic;

internal class DynamicObjectBase<T> {
	public DynamicObjectBase() {
	}

	public virtual IEnumerable<string> GetDynamicMemberNames(T instance) {
		return ListHelper.EmptyArray<string>();
	}

	public virtual bool TryBinaryOperation(T instance, BinaryOperationBinder binder, object arg, out object result) {
		// The out result must be assigned before returning, so null paired with false marks that
		// no value was produced.
		result = null;
		return false;
	}

	public virtual bool TryConvert(T instance, ConvertBinder binder, out object result) {
		result = null;
		return false;
	}

	public virtual bool TryCreateInstance(T instance, CreateInstanceBinder binder, object[] args, out object result) {
		result = null;
		return false;
	}

	/// <summary>
	/// Hooks with no out value simply return false to decline.
	/// </summary>
	public virtual bool TryDeleteIndex(T instance, DeleteIndexBinder binder, object[] indexes) {
		return false;
	}

	public virtual bool TryDeleteMember(T instance, DeleteMemberBinder binder) {
		return false;
	}

	public virtual bool TryGetIndex(T instance, GetIndexBinder binder, object[] indexes, out object result) {
		result = null;
		return false;
	}

	public virtual bool TryGetMember(T instance, GetMemberBinder binder, out object result) {
		result = null;
		return false;
	}

	public virtual bool TryInvoke(T instance, InvokeBinder binder, object[] args, out object result) {
		result = null;
		return false;
	}

	public virtual bool TryInvokeMember(T instance, InvokeMemberBinder binder, object[] args, out object result) {
		result = null;
		return false;
	}

	public virtual bool TrySetIndex(T instance, SetIndexBinder binder, object[] indexes, object value) {
		return false;
	}

	public virtual bool TrySetMember(T instance, SetMemberBinder binder, object value) {
		return false;
	}

	public virtual bool TryUnaryOperation(T instance, UnaryOperationBinder binder, out object result) {
		result = null;
		return false;
	}
}
