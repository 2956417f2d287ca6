/*
 * Wraps a logical expression as a condition node whose combining step maps AND to StepOutcome.And
 * and OR to StepOutcome.Or; any other operator fails an assertion and yields StepOutcome.Unknown.
 */
using System;using System.Collections.Generic;
namespace DataProvider {
 /// <summary>
 /// IsDistinct always reports true here, so SelectBuilder leaves such a root out of its condition
 /// count.
 /// </summary>
 internal class LogicalCondition:SqlExpressionBase,INode,IObjectSink {
 LogicalExpression expression;string tableAlias;bool outerJoined;public LogicalCondition(LogicalExpression expression,INode parent,JoinClause join,bool outerJoined):base("LOGICAL",parent) {
 // The alias comes from the join's table and stays null without a join or table; a non-empty alias
 // makes IsCorrelated true and is what GetName returns.
 this.expression=expression;Track(expression);TableRef table=(join==null)?(null):(join.GetTable());tableAlias=(table==null)?(null):(table.GetAlias());this.outerJoined=outerJoined;
 }public LogicalKind GetOperator() {LogicalKind result=expression.GetKind();
 return result;
 }protected override IListItem CombineLogically(IListItem left,IListItem right) {bool matches=(expression.GetKind()==LogicalKind.AND);if(matches){return StepOutcome.And(left,right);
 }matches=(expression.GetKind()==LogicalKind.OR);if(matches){return StepOutcome.Or(left,right);
 }Assertions.AssertMessage(false,"Not expected logical operator "+expression.GetKind());return StepOutcome.Unknown;
 }protected override IListItem Combine(IListItem left,IListItem right) {IListItem result=CombineLogically(left,right);return result;
 }public override bool IsOuterJoined() {bool result=base.IsOuterJoined()||outerJoined;return result;
 }public override bool IsDistinct() {bool result=true;return result;
 }public override bool IsCorrelated() {bool result=!global::NameUtil.IsEmpty(tableAlias)||base.IsCorrelated();return result;
 }public override string GetName() {string result=tableAlias;return result;
 }} }
