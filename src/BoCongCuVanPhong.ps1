param([switch]$NoElevate)

Add-Type -AssemblyName System.Windows.Forms
$form = New-Object System.Windows.Forms.Form
$form.Text = 'Bộ Công Cụ Văn Phòng'
[void]$form.ShowDialog()
