// Stand-in browser side of SfDialog (replaces the vendor's dialog script): lets a dialog be
// dragged by its header when AllowDragging is set.
(function () {
    const sf = window.sfBlazor = window.sfBlazor || {};
    sf.Dialog = {
        enableDrag(dialog) {
            if (!dialog || dialog.dataset.sfDrag) {
                return;
            }
            dialog.dataset.sfDrag = '1';
            let startX = 0;
            let startY = 0;
            let baseX = 0;
            let baseY = 0;
            const move = e => {
                dialog.style.transform = 'translate(' + (baseX + e.clientX - startX) + 'px,' + (baseY + e.clientY - startY) + 'px)';
            };
            const up = e => {
                baseX += e.clientX - startX;
                baseY += e.clientY - startY;
                document.removeEventListener('mousemove', move);
                document.removeEventListener('mouseup', up);
            };
            dialog.addEventListener('mousedown', e => {
                const header = e.target instanceof Element ? e.target.closest('.e-dlg-header-content') : null;
                if (!header || !dialog.contains(header) || e.button !== 0) {
                    return;
                }
                startX = e.clientX;
                startY = e.clientY;
                document.addEventListener('mousemove', move);
                document.addEventListener('mouseup', up);
                e.preventDefault();
            });
        }
    };
})();
