/*
 * Walks WPF element trees. It collects or finds descendants of a given type in the visual tree,
 * collects them in the logical tree, and climbs the visual tree to the nearest ancestor of a type.
 * DesignImageHelper uses FindParent to locate the Canvas that hosts a layout.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;

namespace PictureViewer.Function.PrintDesign.Helper
{
    public class VisualHelper
    {
        /// <summary>
        /// Searches depth-first, parent before children. A match is added and still searched, so
        /// matches nested inside matches are included too. A null parent gives an empty list.
        /// </summary>
        public static List<T> FindChildrenOfType<T>(DependencyObject parent)
            where T : DependencyObject
        {
            var children = new List<T>();
            if (parent == null) { return children; }

            int childCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T typedChild)
                {
                    children.Add(typedChild);
                }

                // 递归调用以处理嵌套的子元素
                children.AddRange(FindChildrenOfType<T>(child));
            }

            return children;
        }

        /// <summary>
        /// Returns the first match in depth-first order, checking each child before its descendants
        /// and before later siblings. Returns null when nothing matches or when the parent is null.
        /// </summary>
        public static T FindChildOfType<T>(DependencyObject parent) where T : DependencyObject
        {
            if (parent == null)
                return null;

            int count = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < count; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);

                if (child is T)
                    return child as T;

                var result = FindChildOfType<T>(child);
                if (result != null)
                    return result;
            }

            return null;
        }

        /// <summary>
        /// 查找指定类型的所有逻辑子节点
        /// </summary>
        public static List<T> FindLogicalChildrenOfType<T>(DependencyObject parent)
            where T : DependencyObject
        {
            var children = new List<T>();
            if (parent == null)
                return children;

            // Logical children can be plain objects such as strings, so only DependencyObjects are
            // matched and recursed into.
            foreach (object child in LogicalTreeHelper.GetChildren(parent))
            {
                if (child is DependencyObject depObj)
                {
                    if (depObj is T typedChild)
                    {
                        children.Add(typedChild);
                    }

                    // 递归调用以处理嵌套的子元素
                    children.AddRange(FindLogicalChildrenOfType<T>(depObj));
                }
            }

            return children;
        }

        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            // Starts from the parent, so the child itself is never returned even if it is a T.
            // Returns null when no ancestor matches.
            DependencyObject parent = VisualTreeHelper.GetParent(child);
            while (parent != null)
            {
                if (parent is T)
                {
                    return (T)parent;
                }
                parent = VisualTreeHelper.GetParent(parent);
            }
            return null;
        }
    }
}
