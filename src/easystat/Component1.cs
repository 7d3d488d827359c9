/*
 * Empty designer component that joins a given container, so that container disposes it.
 */
using System.ComponentModel;

namespace easystat
{
    public partial class Component1 : Component
    {
        public Component1()
        {
            InitializeComponent();
        }

        public Component1(IContainer container)
        {
            container.Add(this);

            InitializeComponent();
        }
    }
}
