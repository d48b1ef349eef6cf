// Stand-in for the outside DevComponents AdvTree library (namespace DevComponents.AdvTree), which
// no package registry serves: its tree over the WinForms TreeView, with only the members that
// branolix.Common.Gui's FileBrowser calls. Columns and cells are kept but not drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevComponents.AdvTree
{
    public delegate void AdvTreeNodeCancelEventHandler(object sender, AdvTreeNodeCancelEventArgs e);

    public class AdvTreeNodeCancelEventArgs : CancelEventArgs
    {
        public AdvTreeNodeCancelEventArgs(Node node)
        {
            Node = node;
        }

        public Node Node { get; private set; }
    }

    public enum eNodeExpandVisibility
    {
        Auto,
        Visible,
        Hidden
    }

    public class AdvTree : TreeView
    {
        private readonly List<ColumnHeader> columns = new List<ColumnHeader>();
        private bool selecting;

        /// <summary>Raised before a node expands, by the user or by Node.Expand.</summary>
        public new event AdvTreeNodeCancelEventHandler BeforeExpand;

        public List<ColumnHeader> Columns
        {
            get { return columns; }
        }

        public bool ColumnsVisible { get; set; }

        public bool GridColumnLines { get; set; }

        public new NodeCollection Nodes
        {
            get { return new NodeCollection(base.Nodes); }
        }

        /// <summary>Selecting a node opens its parents without reloading them: they hold it already.</summary>
        public new Node SelectedNode
        {
            get { return (Node)base.SelectedNode; }
            set
            {
                selecting = true;
                base.SelectedNode = value;
                selecting = false;
            }
        }

        /// <summary>Finds the node whose Tag holds the given path, ignoring case as Windows paths do.</summary>
        public Node FindNodeByPath(string path)
        {
            return Find(base.Nodes, path);
        }

        private static Node Find(TreeNodeCollection nodes, string path)
        {
            foreach (Node node in nodes)
            {
                if (string.Equals(node.Tag as string, path, StringComparison.OrdinalIgnoreCase))
                    return node;
                Node found = Find(((TreeNode)node).Nodes, path);
                if (found != null)
                    return found;
            }
            return null;
        }

        public void RefreshNodeImages()
        {
            Invalidate();
        }

        protected override void OnBeforeExpand(TreeViewCancelEventArgs e)
        {
            base.OnBeforeExpand(e);
            AdvTreeNodeCancelEventArgs args = new AdvTreeNodeCancelEventArgs((Node)e.Node);
            if (!e.Cancel && !selecting && BeforeExpand != null)
                BeforeExpand(this, args);
            e.Cancel = args.Cancel;
        }
    }

    public class Node : TreeNode
    {
        private readonly List<Cell> cells = new List<Cell> { new Cell() };
        private eNodeExpandVisibility expandVisibility;

        /// <summary>The node's cells, one per column: the first is the node's own, for the first column.</summary>
        public List<Cell> Cells
        {
            get { return cells; }
        }

        public new NodeCollection Nodes
        {
            get { return new NodeCollection(base.Nodes); }
        }

        public Image Image { get; set; }

        public Image ImageExpanded { get; set; }

        /// <summary>
        /// Visible shows the expand sign before the children are loaded: an empty child stands in
        /// for them until the node's BeforeExpand handler fills it.
        /// </summary>
        public eNodeExpandVisibility ExpandVisibility
        {
            get { return expandVisibility; }
            set
            {
                expandVisibility = value;
                if (value == eNodeExpandVisibility.Visible && base.Nodes.Count == 0)
                    base.Nodes.Add(new Node());
            }
        }
    }

    public class NodeCollection
    {
        private readonly TreeNodeCollection nodes;

        internal NodeCollection(TreeNodeCollection nodes)
        {
            this.nodes = nodes;
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public Node this[int index]
        {
            get { return (Node)nodes[index]; }
        }

        public int Add(Node node)
        {
            return nodes.Add(node);
        }

        public void Clear()
        {
            nodes.Clear();
        }
    }

    public class Cell
    {
        public Cell()
        {
        }

        public Cell(string text)
        {
            StringValue = text;
        }

        public string StringValue { get; set; }
    }

    public class ColumnHeader
    {
        public ColumnHeader(string text)
        {
            Text = text;
            Width = new ColumnWidth();
            Visible = true;
        }

        public string Text { get; private set; }

        public ColumnWidth Width { get; private set; }

        public int MinimumWidth { get; set; }

        public bool Visible { get; set; }
    }

    public class ColumnWidth
    {
        public bool AutoSize { get; set; }
    }
}
