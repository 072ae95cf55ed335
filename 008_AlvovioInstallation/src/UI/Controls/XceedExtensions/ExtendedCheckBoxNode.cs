/*
 * Adds a third, partially checked state to a check-box tree node. Checking or unchecking a node
 * that is not partial pushes the same state down to its check-box children. Every change then
 * recomputes the parent from all of its check-box children, so the parent becomes checked,
 * unchecked or partial. When an extended parent's PartiallyChecked is set, the same recomputation
 * runs one level further up. PaintForeground draws an overlay image for the partial state.
 */
namespace Alvovio.Installation.UI.Controls.XceedExtensions
{
    using System;
    using System.Drawing;
    using Alvovio.Installation.Properties;
    using Xceed.SmartUI;
    using Xceed.SmartUI.Controls.OptionList;

    public class ExtendedCheckBoxNode : CheckBoxNode
    {
        /// <summary>
        /// Backs PartiallyChecked; the unchecking branch of OnCheckedChanged clears it directly, so
        /// no parent recomputation runs there.
        /// </summary>
        private bool _partialcheck = false;
        /// <summary>
        /// Backs AutoSetParentCheck, the switch that lets this node recompute its parent.
        /// </summary>
        private bool _allowpartialcheck = true;
        private bool _allowchildsetcheck = true;

        public ExtendedCheckBoxNode()
            : base()
        {

        }

        public ExtendedCheckBoxNode(int imageIndex)
            : base(imageIndex)
        {

        }

        public ExtendedCheckBoxNode(string text)
            : base(text)
        {

        }

        public ExtendedCheckBoxNode(string text, int imageIndex)
            : base(text, imageIndex)
        {

        }

        protected override void PaintForeground(SmartItemPaintEventArgs e)
        {
            base.PaintForeground(e);
            // A node that is both partial and checked shows the plain checked look, not the
            // overlay.
            if (PartiallyChecked && !Checked)
            {
                // Paint the Foreground only if the item wasn't full checked
                Image partialImage = Resources.partialcheck;
                // The partial image is drawn at a fixed offset of (2, 3) on top of whatever the
                // base class painted.
                e.Graphics.DrawImage(partialImage, 2, 3);
            }
        }

        protected virtual void OnPartiallyCheckedChanged(EventArgs e)
        {
            SetParentCheckState();
        }

        protected override void OnCheckedChanged(EventArgs e)
        {
            // Checking a partial node turns it unchecked instead, and returns before children, the
            // parent or the base event are touched.
            if (PartiallyChecked && Checked)
            {
                _partialcheck = false;
                Checked = false;
                return;
            }

            if (!PartiallyChecked)
            {
                foreach (Node subnode in Items)
                {
                    // Each extended child's AutoSetParentCheck is switched off while it is set, so
                    // the parent is not recomputed once per child in the middle of this loop, then
                    // restored only if it was on.
                    bool storeCy = false;
                    if (subnode is ExtendedCheckBoxNode)
                    {
                        storeCy = ((ExtendedCheckBoxNode)subnode).AutoSetParentCheck;
                        ((ExtendedCheckBoxNode)subnode).AutoSetParentCheck = false;
                    }
                    if (subnode is CheckBoxNode)
                    {
                        ((CheckBoxNode)subnode).Checked = Checked;
                    }
                    if (subnode is ExtendedCheckBoxNode)
                    {
                        if (storeCy) ((ExtendedCheckBoxNode)subnode).AutoSetParentCheck = true;
                    }
                    
                }
            }
            // Runs after the children are updated and before the base event is raised.
            SetParentCheckState();
            base.OnCheckedChanged(e);
        }

        private void SetParentCheckState()
        {
            if (this.AutoSetParentCheck)
            {
                bool isChecked = false;
                bool isUnchecked = false;
                if (ParentItem != null)
                {
                    if (ParentItem is CheckBoxNode)
                    {
                        foreach (SmartItem subnode in ParentItem.Items)
                        {
                            if (subnode is CheckBoxNode)
                            {
                                if (subnode is ExtendedCheckBoxNode)
                                {
                                    if (((ExtendedCheckBoxNode)subnode).PartiallyChecked)
                                    {
                                        // A partial child counts as both checked and unchecked, so
                                        // its parent is forced to partial.
                                        isChecked = isUnchecked = true;
                                    }
                                }
                                if (((CheckBoxNode)subnode).Checked)
                                {
                                    isChecked = true;
                                }
                                else
                                {
                                    isUnchecked = true;
                                }
                            }
                            // Once both states are seen the result is fixed to partial, so the
                            // scan stops.
                            if ((isChecked) && (isUnchecked)) break;
                        }
                        if (ParentItem is ExtendedCheckBoxNode)
                        {
                            ExtendedCheckBoxNode parentNode = (ExtendedCheckBoxNode)ParentItem;
                            // Example: siblings checked and unchecked give partial true and
                            // Checked false; all checked gives partial false and then Checked true
                            // below. Setting this property also recomputes the grandparent.
                            parentNode.PartiallyChecked = (isChecked && isUnchecked);
                            parentNode.Checked = false;
                        }
                        
                        // With a plain CheckBoxNode parent and mixed children, neither branch runs
                        // and its Checked is left unchanged.
                        if ((isChecked) && (!isUnchecked))
                        {
                            ((CheckBoxNode)ParentItem).Checked = true;
                        }
                        else if ((isUnchecked) && (!isChecked))
                        {
                            ((CheckBoxNode)ParentItem).Checked = false;
                        }
                        ParentItem.Refresh();
                    }
                }
                


            }
        }



        public bool PartiallyChecked
        {
            get
            {
               return _partialcheck;
            }
            set
            {
                _partialcheck = value;
                // Runs even when the value did not change, so every assignment recomputes the
                // parent.
                this.OnPartiallyCheckedChanged(EventArgs.Empty);
            }
        }

        public bool AutoSetParentCheck
        {
            get
            {
                return _allowpartialcheck;
            }
            set
            {
                _allowpartialcheck = value;
            }
        }

        public bool AllowChildToAutoSetCheck
        {
            get
            {
                return _allowchildsetcheck;
            }
            set
            {
                _allowchildsetcheck = value;
            }
        }
    }
}
