using System;
using System.Windows.Forms;

namespace WindowsFormsApplication2
{
    public partial class Form2 : Form
    {
        /// <summary>
        /// Adds one child node per outlet under the device node Nodes[ii].Nodes[jj] (group node ii,
        /// position jj in the group's list) and under its copy below "All Device", which every
        /// caller adds just before this call, so it is the last node there. Both nodes keep the
        /// device IP as tooltip, which is how the tree handlers find the device.
        /// </summary>
        private void pduload(string pduip, int ii, int jj)
        {
            TreeNode[] nodes = { treeView1.Nodes[ii].Nodes[jj], treeView1.Nodes[0].LastNode };
            foreach (TreeNode node in nodes)
            {
                node.ToolTipText = pduip;
            }
            try
            {
                // The outlet count is the first comma-separated field; "iperror" or "N/A" makes
                // int.Parse throw and the device gets no outlet nodes.
                int outletCount = int.Parse(pduadd(".1.3.6.1.4.1.17420.1.2.5.0", pduip).Split(',')[0]);
                // Units that answer .2.2.9.1 keep outlet names at .2.2.9.n, others at .1.2.9.n.20.0.
                bool named = pduadd(".1.3.6.1.4.1.17420.2.2.9.1", pduip) != "N/A";
                for (int outlet = 1; outlet <= outletCount; outlet++)
                {
                    string name = pduadd(named ? ".1.3.6.1.4.1.17420.2.2.9." + outlet : ".1.3.6.1.4.1.17420.1.2.9." + outlet + ".20.0", pduip);
                    foreach (TreeNode node in nodes)
                    {
                        node.Nodes.Add(name);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
