/*
 * Shows the export selection dialog as a three-level tree (all objects, then groups, then items),
 * with each node's tri-state check drawn through the tree's state image list. Select builds the
 * form with the points, corridors and surfaces groups and runs it modally. The constructor loads
 * the checked, unchecked and mixed images and records their indices, and Load builds the tree with
 * everything checked. A click on a state image toggles the node, pushes the new state to all its
 * descendants and recomputes every ancestor. Closing with OK writes the excluded groups and
 * objects to a text file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Application = Autodesk.AutoCAD.ApplicationServices.Application;

using Autodesk.AutoCAD.DatabaseServices;

using Autodesk.AutoCAD.ApplicationServices;

namespace BraveLix
{
    /// <summary>
    /// Class represent a dialog for objects selection
    /// </summary>
    public class ObjectsSelection
    {
        public static void Select()
        {
            // Each group collects its objects from the active drawing when constructed, before the
            // dialog opens.
            ObjectsSelectionForm form = new ObjectsSelectionForm();

            form.AddObjectsForSelection(new AeccPointsSelection());
            form.AddObjectsForSelection(new CorridorsSelection());
            form.AddObjectsForSelection(new SurfacesSelection());

            form.ShowDialog();
            // The dialog result is not read here; the form is disposed right after the modal run.
            form.Dispose();
        }
    }

    /// <summary>
    /// Class represents an object selection dialog
    /// </summary>
    public partial class ObjectsSelectionForm : Form
    {
        List<IObjectsForSelection> m_ofs;
        /// <summary>
        /// Every node's StateImageIndex holds one of these. With all three images loaded they are
        /// 0, 1 and 2.
        /// </summary>
        int m_checkedIndex = -1;
        int m_uncheckedIndex = -1;
        int m_bothIndex = -1;

        public ObjectsSelectionForm()
        {
            m_ofs = new List<IObjectsForSelection>();
            InitializeComponent();
            m_treeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(TreeView_NodeMouseClick);

            m_treeView.ImageList      = new ImageList();
            m_treeView.StateImageList = new ImageList();

            System.Resources.ResourceManager resources = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Resources", System.Reflection.Assembly.GetExecutingAssembly());
            {
                System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resources.GetObject("Checked");
                m_treeView.StateImageList.Images.Add(bitmap);
                m_checkedIndex = m_treeView.StateImageList.Images.Count - 1;
            }

            {
                System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resources.GetObject("Unchecked");
                m_treeView.StateImageList.Images.Add(bitmap);
                m_uncheckedIndex = m_treeView.StateImageList.Images.Count - 1;
            }

            {
                System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resources.GetObject("Both");
                m_treeView.StateImageList.Images.Add(bitmap);
                m_bothIndex = m_treeView.StateImageList.Images.Count - 1;
            }
        }

        /// <summary>
        /// Recomputes the parent from all its children: all checked gives checked, all unchecked
        /// gives unchecked, and any mix (or any mixed child) gives mixed. It then repeats one level
        /// up until the root. Example: unchecking one of three surfaces makes Surfaces mixed and
        /// All Objects mixed.
        /// </summary>
        private void SetParentItemState(TreeNode changed_item, int state)
        {
            TreeNode parent = changed_item.Parent;
            if (parent == null)
                return;

            bool bYesState = false;
            bool bNoState = false;

            foreach (TreeNode child in parent.Nodes)
            {
                int imageIdx = child.StateImageIndex;

                if(imageIdx == m_checkedIndex)
                    bYesState = true;
                else if(imageIdx == m_uncheckedIndex)
                    bNoState = true;
                else if(imageIdx == m_bothIndex)
                {
                    bYesState = true;
                    bNoState  = true;
                }
            }

            int chbDisplayStateNew = -1;
                
            // Unchecked applies only when no child is checked or mixed; children with no
            // recognised state count as checked.
            if (bNoState)
            {
                if (bYesState)
                    chbDisplayStateNew = m_bothIndex;
                else
                    chbDisplayStateNew = m_uncheckedIndex;
            }
            else
                chbDisplayStateNew = m_checkedIndex;

            parent.StateImageIndex = chbDisplayStateNew;
            SetParentItemState(parent, chbDisplayStateNew);
        }

        /// <summary>
        /// Sets the whole subtree, depth first, to the same state, so checking a group checks all
        /// its objects.
        /// </summary>
        private void SetChildItemState(TreeNode changed_item, int state)
        {
            foreach (TreeNode child in changed_item.Nodes)
            {
                child.StateImageIndex = state;
                SetChildItemState(child, state);
            }
        }

        private void TreeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            TreeViewHitTestInfo thi = e.Node.TreeView.HitTest(e.Location);
            // Only clicks on the check image toggle the node; clicks on the label or icon do
            // nothing here.
            if (thi.Location == TreeViewHitTestLocations.StateImage)
            {
                // Unchecked becomes checked, while both checked and mixed become unchecked.
                int chbDisplayStateNew  = (e.Node.StateImageIndex == m_uncheckedIndex) ? m_checkedIndex : m_uncheckedIndex;
                e.Node.StateImageIndex  = chbDisplayStateNew;
                
                // The parent update reads only sibling states, which child propagation leaves
                // unchanged, so the order of these two calls does not matter.
                SetParentItemState(e.Node, chbDisplayStateNew);
                SetChildItemState(e.Node, chbDisplayStateNew);
            }
        }

        /// <summary>
        /// Groups are turned into nodes only in the Load handler, so this must be called before the
        /// form loads.
        /// </summary>
        public void AddObjectsForSelection(IObjectsForSelection ofs)
        {
            m_ofs.Add(ofs);
        }

        private void ObjectsSelectionForm_Load(object sender, EventArgs e)
        {
            try
            {
                System.Resources.ResourceManager resources = new System.Resources.ResourceManager("CADOnPlugin2011.resources.Resources", System.Reflection.Assembly.GetExecutingAssembly());
                
                TreeNodeCollection nodes = m_treeView.Nodes;

                // The root is keyed by the empty Guid's string and tagged with an empty Guid and
                // zero handle. Image index 0 relies on AllObjects being the first image added.
                TreeNode root = nodes.Add(Guid.Empty.ToString(), "All Objects");
                {
                    System.Drawing.Bitmap bitmap = (System.Drawing.Bitmap)resources.GetObject("AllObjects");
                    m_treeView.ImageList.Images.Add(bitmap);
                    root.ImageIndex = 0;
                }
                
                root.StateImageIndex = m_checkedIndex;
                root.Tag = new ObjectForSelection(0, System.Guid.Empty, string.Empty);


                foreach (IObjectsForSelection ofs in m_ofs)
                {
                    TreeNode ofs_node = root.Nodes.Add(ofs.ID.ToString(), ofs.Name);

                    ofs_node.StateImageIndex = m_checkedIndex;

                    // A group's icon is appended only if present, and the group and all its
                    // objects use the last image in the list. With no icon, they reuse the
                    // previous group's image, or the root's.
                    if (ofs.Icon != null)
                        m_treeView.ImageList.Images.Add(ofs.Icon);
                    ofs_node.ImageIndex = m_treeView.ImageList.Images.Count - 1;

                    ofs_node.Tag = new ObjectForSelection(0, ofs.ID, ofs.Name);

                    foreach (ObjectForSelection o in ofs)
                    {
                        // Object nodes are keyed by handle and tagged with the ObjectForSelection
                        // itself, which OnClosing reads back.
                        TreeNode o_node = ofs_node.Nodes.Add(o.Handle.ToString(), o.Name);
                        o_node.StateImageIndex = m_checkedIndex;
                        o_node.ImageIndex = m_treeView.ImageList.Images.Count - 1;
                        o_node.Tag = o;
                    }
                }

                m_treeView.ExpandAll();
            }
            catch (Exception ex)
            {
                // Build errors are only traced; the form still opens with whatever nodes were
                // added.
                Trace.Message(ex);
            }
        }

        /// <summary>
        /// Writes only what is excluded: a whole unchecked group as its Guid, and in a mixed group
        /// each unchecked object as "groupGuid;handle". A fully checked root writes nothing. Only OK
        /// writes, and it replaces what an earlier run wrote.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // base.OnClosing runs first, so a cancel from a Closing handler is seen before
            // anything is written.
            base.OnClosing(e);
            if (e.Cancel || DialogResult != DialogResult.OK)
                return;

            System.IO.StreamWriter sw = new System.IO.StreamWriter("d:\\2.txt", false);
            
            TreeNode root = m_treeView.Nodes[0];

            if (root != null)
            {
                if (root.StateImageIndex != m_checkedIndex)
                {
                    foreach (TreeNode ofs_node in root.Nodes)
                    {
                        if (ofs_node.StateImageIndex != m_checkedIndex)
                        {
                            // An unchecked group is written as its Guid alone, without listing its
                            // objects; a mixed group falls to the else branch.
                            if (ofs_node.StateImageIndex == m_uncheckedIndex)
                            {
                                ObjectForSelection ofs = ofs_node.Tag as ObjectForSelection;
                                if(ofs != null)
                                {
                                    sw.WriteLine(ofs.ID.ToString());
                                }
                            }
                            else
                            {
                                foreach(TreeNode o_node in ofs_node.Nodes)
                                {
                                    if (o_node.StateImageIndex == m_uncheckedIndex)
                                    {
                                        ObjectForSelection o = o_node.Tag as ObjectForSelection;
                                        if (o != null)
                                        {
                                            // Example line: the points group's Guid, a semicolon,
                                            // then the object's handle in decimal.
                                            sw.WriteLine(o.ID.ToString() + ";" + o.Handle.ToString());
                                        }
                                    }
                                }
                            }
                        }
                    }

                }
            }

            sw.Close();
        }
    }
}
