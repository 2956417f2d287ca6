/*
 * Connects ODataQueryBuilder to the base handler's hooks. tt makes a new builder for each element
 * in kind 1 mode, tu hands column filters to the builder and reports its kind-2 issues, tq decides
 * which order-by items are handled, and tk decides from the parent href and page size.
 */
using ConnectionProperties;
using System;

namespace ConnectionProperties {
   internal class ODataRequestHandler : BaseRequestHandler {
      private DataSource dataSource = null;
      private ODataQueryBuilder queryBuilder = null;


      private TableInfo tableInfo = null;


      private ElementNode element;

      #region 重写父类的函数

      /// <summary>
      /// A failed lookup is swallowed, so dataSource keeps its earlier value and the builder is
      /// created anyway; Initialize runs only when tableInfo is set.
      /// </summary>
      protected internal override HandlerResult tt(ElementNode node) {

         this.element = node;

         try {
            dataSource = TypeMapper.j(this.k, node.K());
            tableInfo = TypeMapper.k(this.k, null, null, node.K(), true, true);
         } catch (Exception) {

         }
         this.queryBuilder = new ODataQueryBuilder();
         queryBuilder.SetMetadata(dataSource);
         queryBuilder.SetMode((SqlNodeKind)1);

         if (tableInfo != null) {
            queryBuilder.Initialize(tableInfo);
         }

         HandlerResult result = base.tt(node);
         return result;
      }

      protected internal override bool tu(FilterNode node) {

         bool isColumnFilter = node is ColumnFilter;
         if (isColumnFilter) {
            bool handled = false;
            try {
               // The criteria maps are throwaway; exceptions count as not handled.
               handled = queryBuilder.BuildFilterCriteria(node, new PropertyMap(), new PropertyMap());
            } catch (Exception)
            { }
            if (!handled) {
               // Sends every kind-2 issue recorded so far on this element's builder, including
               // ones from earlier filters.
               ReportIssues((IssueKind)2);
            }

            return handled;
         }

         bool result = base.tu(node);
         return result;
      }

      protected internal override bool tq(OrderByItem item) {
            bool handled;

         bool isColumn = item.D() is EntityReference && !(item.D() is
            SpecialNode);

            if (!isColumn) {
               handled = false;
            } else {
               // Without a fallback path every plain column order is handled; with one, only an
               // item matching the primary entity name is.
               bool noFallback = PropertyNameValidator.aE(
               queryBuilder.GetFallbackPath());
               if (!noFallback) {
                  string primaryName = queryBuilder.GetPrimaryEntityName();
                  bool differs = !PropertyNameValidator.KR(item.a(), primaryName);

                  if (!differs) {
                     handled = true;
                  } else {
                     handled = false;
                  }

               } else {
                  handled = true;
               }
            }

         return handled;
      }

      #endregion

      protected internal void ReportIssues(IssueKind kind) {

            using (ColumnEnumerator<FilterIssue> enumerator = queryBuilder.GetIssues().v()) {
               while (enumerator.MoveNext()) {
                  FilterIssue issue = enumerator.Current;

                  if (issue.Kind == kind) {

                     // StructDecl values are replaced by their x() result before they are passed
                     // to a.
                     if (issue.Value is StructDecl) {
                        issue.Value = ((StructDecl)issue.Value).x();
                     }

                     a(issue.Value, kind);
                  }
               }
            }
      }

      /// <summary>
      /// True only when the table has no "other:parenthref" option and node.ud().x(0) is not above
      /// the page-size value (default 100); any exception, such as a null tableInfo, gives false.
      /// </summary>
      protected internal override bool tk(FilterNode node) {

         try {
               return tableInfo.hA("other:parenthref") == null
                   && !(node.ud().x(0) >
                  PropertyNameValidator.KQ(k.ll("pagesize"), 100));
         } catch (Exception) {
            return false;
         }
      }

   }
}
