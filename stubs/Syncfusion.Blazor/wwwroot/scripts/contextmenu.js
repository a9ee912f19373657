/*
 * Stand-in browser side of the context menu (Parts/SpreadsheetWidgets.cs, SfContextMenu): a right
 * click inside the menu's target element asks the component to open at the pointer, and a press
 * outside the open menu asks it to close. The browser's own menu is kept from showing.
 */
window.sfBlazor = window.sfBlazor || {};
window.sfBlazor.ContextMenu = (function () {
    var menus = [];

    function isOpen(wrapper) { return !!wrapper && wrapper.style.display !== 'none'; }

    document.addEventListener('contextmenu', function (e) {
        menus.forEach(function (menu) {
            if (e.target.closest && e.target.closest(menu.target)) {
                e.preventDefault();
                menu.dotNetRef.invokeMethodAsync('OpenFromBrowserAsync', e.clientX, e.clientY);
            }
        });
    });

    document.addEventListener('mousedown', function (e) {
        menus.forEach(function (menu) {
            var wrappers = document.querySelectorAll('.e-contextmenu-wrapper');
            var inside = Array.prototype.some.call(wrappers, function (w) { return isOpen(w) && w.contains(e.target); });
            var anyOpen = Array.prototype.some.call(wrappers, isOpen);
            if (anyOpen && !inside && e.button === 0) {
                menu.dotNetRef.invokeMethodAsync('CloseFromBrowserAsync');
            }
        });
    }, true);

    return {
        register: function (target, dotNetRef) {
            menus = menus.filter(function (m) { return m.target !== target; });
            menus.push({ target: target, dotNetRef: dotNetRef });
        }
    };
})();
