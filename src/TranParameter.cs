/*
 * Pairs an entity, or an enumerable of entities, with the action TransCommit should apply to it;
 * an entity given without an action defaults to Add. Neither member can be changed after
 * construction.
 */
using System;

namespace NHHelper
{
    /// <summary>
    /// 实体操作枚举
    /// </summary>
    public enum EntityAction
    {
        /// <summary>
        /// None entries reach TransCommit's switch and pass through without any session call.
        /// </summary>
        None,
        Add,
        Delete,
        Update,
        AddOrUpdate
    }

    // 事务参数
    // 事务提交时的参数，包括一个实体类和实体操作状态（增、删、改）
    public class TranParameter
    {
        private object _entity;
        private EntityAction _action;

        public TranParameter(object entity)
        {
            NewTranParam(entity, EntityAction.Add);
        }

        public TranParameter(object entity, EntityAction action)
        {
            NewTranParam(entity, action);
        }

        private void NewTranParam(object entity, EntityAction action)
        {
            this._entity = entity;
            this._action = action;
        }

        public object Entity
        {
            get { return _entity; }
        }

        public EntityAction Action
        {
            get { return _action; }
        }
    }
}
